/*
 * User removal state; NotRemoved is 0, so the default means not removed.
 */
namespace local_api.Models.Database;

public enum UserStatus
{
    NotRemoved,
    Removed
}
