/*
 * Accepts an alcohol event by inner id, with the time and an in-time flag.
 */
namespace local_api.Models.Dto;

public class AlcoEventAcceptDto
{
    public int AcceptToInnerId {get; set;}
    public bool AcceptedInTime { get; set;}
    public DateTime AcceptedOn { get; set;}
}
