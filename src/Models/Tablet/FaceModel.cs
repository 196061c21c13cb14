/*
 * A face result: recognized flag, optional name and image, temperature.
 */
namespace local_api.Models.Tablet;

public class FaceModel
{
    public bool Recognized { get; set; }
    public string? Name { get; set; }
    public string? Image { get; set; }
    public double Temperature { get; set; }
}
