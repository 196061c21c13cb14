/*
 * Checks that starting the program applied both migrations, seeded 29 roles and a single settings
 * row, and created the Admin and Operator accounts. The database checks run through the fixture's
 * UseDb.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace local_api.Tests;

[Collection("app")]
public class StartTests(AppFixture app)
{
    [Fact]
    public async Task Start_migrates_and_seeds_the_database_and_the_accounts()
    {
        await app.UseDb(async db =>
        {
            Assert.Equal(["20250901000000_InitialCreate", "20251008110718_newSyncMigration"],
                await db.Database.GetAppliedMigrationsAsync());
            Assert.Equal(29, await db.Roles.CountAsync());
            Assert.Equal("КАПИТАН", (await db.Roles.FindAsync(1))!.Name);
            var settings = await db.AppSettings.SingleAsync();
            Assert.False(settings.NewSyncEnabled);
            Assert.Equal("PlaceholderName", settings.HostName);
        });

        // UserManager is a scoped Identity service, so a scope is created rather than resolving it
        // from the root provider.
        using var scope = app.Factory.Services.CreateScope();
        var users = scope.ServiceProvider.GetRequiredService<UserManager<IdentityUser>>();
        foreach (var name in new[] { "Admin", "Operator" })
        {
            var user = await users.FindByNameAsync(name);
            Assert.NotNull(user);
            // Comparing against a one-element array means each account holds exactly one role, the
            // one named like the account.
            Assert.Equal([name], await users.GetRolesAsync(user));
            Assert.True(await users.CheckPasswordAsync(user, AppFixture.Password(name)));
        }
    }
}
