/*
 * Identifies a sending client by host name only.
 */
namespace local_api.Models.Event;

public class ClientModel
{
    public string HostName { get; set; }
}
