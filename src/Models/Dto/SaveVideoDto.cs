/*
 * Pairs a video database row with the client that sent it.
 */
using local_api.Models.Database;
using local_api.Models.Event;

namespace local_api.Models.Dto;

public class SaveVideoDto
{
    public HistoryVideo HistoryVideo { get; set; }
    public ClientModel Client { get; set; }
}
