/*
 * A photo of an unidentified person with its capture time, an optional change time and a LifeEnd
 * time.
 */
namespace local_api.Models.Database;

public class UnIdentifiedUser
{
    public int Id { get; set; }
    public string UrlFoto { get; set; }
    public DateTime DateTime { get; set; }
    public DateTime? ChangeTime { get; set; }
    public DateTime LifeEnd { get; set; }
}
