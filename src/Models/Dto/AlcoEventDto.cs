namespace local_api.Models.Dto;

public class AlcoEventDto
{
    /// <summary>
    /// The HistoryEvent's Id, which AlcoEventAcceptDto.AcceptToInnerId and VideoEventDto.InnerId
    /// refer to.
    /// </summary>
    public int InnerId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Role { get; set; } = string.Empty;
    public double Alcohol { get; set; }
    public DateTime DateTime { get; set; }
    public string HostName { get; set; } = string.Empty;
}
