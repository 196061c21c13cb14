/*
 * Tablet reply with a status code and an array of face entries.
 */
namespace local_api.Models.Tablet;

public class GetUserModel
{
    public int status { get; set; }
    public FaceModel[] data { get; set; }
}
