/*
 * Holds the list of user ids named for deletion.
 */
namespace local_api.Models.Dto;

public class DeleteUsersRequest
{
    public List<string> UserIds { get; set; }
}
