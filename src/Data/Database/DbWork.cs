using local_api.Models.Database;
using local_api.Service;

namespace local_api.Data.Database;

/// <summary>
/// Reads the settings row of AppSettings for the singletons, each time through a new scope.
/// </summary>
public static class DbWork
{
    public static Settings ReadSettings()
    {
        using var scope = ServiceActivator.GetScope()!;
        var dbContext = scope.ServiceProvider.GetRequiredService<ApplicationDbContext>();
        return dbContext.AppSettings.AsNoTracking().OrderBy(s => s.Id).First();
    }

    public static async Task<Settings?> GetSettings()
    {
        using var scope = ServiceActivator.GetScope()!;
        var dbContext = scope.ServiceProvider.GetRequiredService<ApplicationDbContext>();
        return await dbContext.AppSettings.AsNoTracking().OrderBy(s => s.Id).FirstOrDefaultAsync();
    }
}
