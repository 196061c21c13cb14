/*
 * Database row for one check event: the user checked, temperature text, alcohol reading, status,
 * time, and flags for sync and several faces.
 */
namespace local_api.Models.Database;

public class HistoryEvent
{
    public int Id { get; set; }
    public User User { get; set; }
    public string UserId { get; set; }

    public string Temperature { get; set; }
    public double Alcohol { get; set; }
    public EventStatus Status { get; set; }
    public DateTime DateTime { get; set; }
    public bool Synchronized { get; set; }
    public bool ManyFaces { get; set; }
}
