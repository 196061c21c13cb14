/*
 * Database row for a video file tied to one history event, with a sync flag, video time and
 * optional send time.
 */
namespace local_api.Models.Database;

public class HistoryVideo
{
    public int Id { get; set; }
    public string FilePath { get; set; } = string.Empty;
    public int HistoryEventId { get; set; }
    public HistoryEvent HistoryEvent { get; set; }
    public bool Synchronized { get; set; }
    public DateTime VideoDateTime { get; set; }
    public DateTime? SentTime { get; set; }
}
