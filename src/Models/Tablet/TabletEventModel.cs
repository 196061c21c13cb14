/*
 * Tablet event with detected faces and a test flag bound to the IsTest JSON name.
 */
using System.Text.Json.Serialization;

namespace local_api.Models.Tablet;

public class TabletEventModel
{
    public FaceModel[] faces { get; set; }

    [JsonPropertyName("IsTest")]
    public bool isTest { get; set; }
}
