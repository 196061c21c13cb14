/*
 * Tablet reply with a status code and a single face entry.
 */
namespace local_api.Models.Tablet;

public class TabletResponseModel
{
    public int status { get; set; }
    public FaceModel data { get; set; }
}
