/*
 * Event outcomes, numbered implicitly: accepted 0, declined 1, error 2.
 */
namespace local_api.Models.Database;

public enum EventStatus
{
    accepted,
    declined,
    error
}
