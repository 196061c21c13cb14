/*
 * Contract for one asynchronous Initialize step that takes no input and returns nothing.
 */
namespace local_api.Models.Seeding.Abstract;

public interface ISeedSettings
{
    Task Initialize();
}
