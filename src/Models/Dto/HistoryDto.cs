/*
 * Transfer form of a history event: the sending client, inner id, user id, readings, status, time
 * and many-faces flag.
 */
using local_api.Models.Database;
using local_api.Models.Event;

namespace local_api.Models.Dto;

public class HistoryDto
{
    public ClientModel Client { get; set; }
    public int InnerId { get; set; }
    public string UserId { get; set; } = string.Empty;
    /// <summary>
    /// Temperature is carried as text and defaults to empty, while alcohol is numeric.
    /// </summary>
    public string Temperature { get; set; } = string.Empty;
    public double Alcohol { get; set; }

    public EventStatus Status { get; set; }
    public DateTime DateTime { get; set; }
    public bool ManyFaces { get; set; }
}
