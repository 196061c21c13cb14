/*
 * Pairs a complex host name with its alias name, both defaulting to empty.
 */
namespace local_api.Models.Dto;

public class ComplexDto
{
    public string Hostname { get; set; } = string.Empty;

    public string Aliasname { get; set; } = string.Empty;
}
