/*
 * Carries a single change time for a next-user request.
 */
namespace local_api.Models.Dto;

public class GetNextUserDto
{
    public DateTime ChangeTime { get; set; }
}
