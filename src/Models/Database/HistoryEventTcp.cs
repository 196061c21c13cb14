/*
 * Flat event record that adds user name, role and complex name to numeric temperature and alcohol
 * readings.
 */
namespace local_api.Models.Database;

public class HistoryEventTcp
{
    public string Name { get; set; }
    public string UserId { get; set; }
    public double Temperature { get; set; }
    public string Role { get; set; }

    public double Alcohol { get; set; }

    public DateTime DateTime { get; set; }
    public string ComplexName { get; set; }
}
