/*
 * One image given as pose, format and data strings.
 */
namespace local_api.Models.Tablet;

public class ImageModel
{
    public string pose { get; set; }
    public string format { get; set; }
    public string data { get; set; }
}
