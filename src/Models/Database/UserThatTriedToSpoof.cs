/*
 * One spoof record: the user it points to, a name and a time.
 */
namespace local_api.Models.Database;

public class UserThatTriedToSpoof
{
    public int Id { get; set; }
    public string UserId { get; set; }
    public User User { get; set; }
    public string Name { get; set; }
    public DateTime DateTime { get; set; }
}
