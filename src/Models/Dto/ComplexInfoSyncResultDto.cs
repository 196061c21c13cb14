/*
 * Wraps a complex snapshot with a Winner string that defaults to client.
 */
namespace local_api.Models.Dto;

public class ComplexInfoSyncResultDto
{
    public ComplexInfoDto ComplexInfo { get; set; }
    //Чей вариант принят
    public string Winner { get; set; } = "client";
}
