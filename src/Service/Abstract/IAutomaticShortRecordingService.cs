namespace local_api.Service.Abstract;

/// <summary>
/// StartRecording is synchronous and returns a string, unlike the Task-returning services here.
/// </summary>
public interface IAutomaticShortRecordingService
{
    /// <summary>
    /// Начать запись видео
    /// </summary>
    /// <param name="name">Имя файла</param>
    string StartRecording(string name);
}
