/*
 * A report request: a start and end time, flags for which fields to include, and flags for mail
 * and Telegram delivery.
 */
namespace local_api.Models.Report;

public class ReportModel
{
    public DateTime Start { get; set; }
    public DateTime End { get; set; }
    public bool FullName { get; set; }
    public bool CardId { get; set; }
    public bool Picture { get; set; }
    public bool Alcohol { get; set; }
    public bool Temperature { get; set; }
    public bool SendMail { get; set; }
    public bool SendTelegram { get; set; }
}
