using local_api.Models.Alcotester;
using local_api.Models.Tablet;
using System.Security;

namespace local_api.loopCycle;

/// <summary>
/// A test cycle takes two calls: StartLoop with the tablet's face data, then EndLoop with the
/// analysis result.
/// </summary>
public interface ILoopCycle
{
    /// <summary>
    /// В случае если планшет распознал лицо запускает процесс фоновой записи видео
    /// после чего начинает процесс тестирования
    /// </summary>
    /// <param name="data">Запрос от планшета с данными по типу результата распознавания лица:
    /// лицо распознано или нет и соответсвующим файлом</param>
    Task StartLoop(FaceModel data);
    Task EndLoop(AnalyzeResultModel data);
}
