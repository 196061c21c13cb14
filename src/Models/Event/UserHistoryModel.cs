/*
 * Flat history record with host, user, role, photo link, readings, status as text and time.
 */
namespace local_api.Models.Event;

public class UserHistoryModel
{
    public int Id { get; set; }
    public string HostName { get; set; }
    public string UserId { get; set; }
    public string Role { get; set; }
    public string UrlFoto { get; set; }
    public string Temperature { get; set; }
    public double Alcohol { get; set; }
    public string Status { get; set; }
    public DateTime DateTime { get; set; }
}
