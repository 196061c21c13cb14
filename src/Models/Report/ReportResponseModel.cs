/*
 * One report row: record id, name, person number and role, with flags for card, picture, alcohol
 * and temperature.
 */
namespace local_api.Models.Report;

public class ReportResponseModel
{
    public int RecordId { get; set; }
    public bool CardId { get; set; }
    public string Name { get; set; }
    public bool Picture { get; set; }
    public string PersonNumber { get; set; }
    public string Role { get; set; }
    public bool Alcohol { get; set; }
    public bool Temperature { get; set; }
}
