/*
 * A numbered photo link and capture time with no user identity attached.
 */
namespace local_api.Models;

public class AnonymUserModel
{
    public int Id { get; set; }
    public string UrlFoto { get; set; }
    public DateTime DateTime { get; set; }
}
