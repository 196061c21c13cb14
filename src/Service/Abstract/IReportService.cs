namespace local_api.Service.Abstract;

/// <summary>
/// The whole workbook comes back as one byte array, so the full report is held in memory.
/// </summary>
public interface IReportService
{
    /// <summary>
    /// Создание отчета с историей тестирований
    /// </summary>
    Task<byte[]> GenerateXlsxReport();
}
