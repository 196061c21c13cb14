/*
 * Links a video file path to an event inner id.
 */
using local_api.Models.Event;

namespace local_api.Models.Dto;

public class VideoEventDto
{
    public string FilePath { get; set; } = string.Empty;
    public int InnerId { get; set; }
}
