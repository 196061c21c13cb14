/*
 * Database row for a role: a numeric key and its name.
 */
namespace local_api.Models.Database;

public class Roles
{
    public int Id { get; set; }
    public string Name { get; set; }
}
