/*
 * Four string lists that match the Settings OpenTurniketFor lists, with no empty default.
 */
namespace local_api.Models.Dto;

public class TurniketPropertiesDto
{
    public string[] ExtraProperty1 { get; set; }
    public string[] ExtraProperty2 { get; set; }
    public string[] ExtraProperty3 { get; set; }
    public string[] Roles { get; set; }
}
