using System.Net;
using local_api.Data.Database;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;

namespace local_api.Tests;

/// <summary>
/// The program as Program.cs joins it, started once for the whole run on 127.0.0.1 (ServiceActivator
/// is static). Its home folder, where the Telegram queue file lives, is a temp folder, and the
/// login accounts are seeded with passwords of its own settings.
/// </summary>
public class AppFixture : IDisposable
{
    public WebApplicationFactory<Program> Factory { get; } = new();
    public Uri BaseAddress { get; }
    public string Home { get; } = Directory.CreateTempSubdirectory("local_api_home").FullName;

    public static string Password(string account) => $"Test_{account}_Pass1!";

    public AppFixture()
    {
        Environment.SetEnvironmentVariable("HOME", Home);
        foreach (var account in new[] { "Admin", "Operator" })
            Environment.SetEnvironmentVariable($"SeedUserPasswords__{account}", Password(account));
        Factory.UseKestrel(options => options.Listen(IPAddress.Loopback, 0));
        Factory.StartServer();
        BaseAddress = new Uri(Factory.Services.GetRequiredService<IServer>()
            .Features.Get<IServerAddressesFeature>()!.Addresses.First());
    }

    public async Task UseDb(Func<ApplicationDbContext, Task> work)
    {
        using var scope = Factory.Services.CreateScope();
        await work(scope.ServiceProvider.GetRequiredService<ApplicationDbContext>());
    }

    public void Dispose()
    {
        try
        {
            Factory.Dispose();
        }
        catch (ObjectDisposedException)
        {
            // The factory's Kestrel host may stop the hosted services once more after disposing
            // them; the program's own host stops them once.
        }
    }
}

[CollectionDefinition("app")]
public class AppCollection : ICollectionFixture<AppFixture>
{
}
