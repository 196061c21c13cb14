/*
 * Seeds the identity store. It ensures the auth database exists, creates the Admin and Operator
 * roles when they are missing, and, only when the user table is empty, creates one user for each
 * role with passwords read from the SeedUserPasswords configuration section. All services come
 * from a scope opened through ServiceActivator, so that provider must be set up before Initialize
 * runs.
 */
using local_api.Data.Database;
using local_api.Service;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;


namespace local_api.Models.Seeding;

public class SeedUser
{
    public static async Task Initialize(ILogger logger)
    {
        using var serviceScope = ServiceActivator.GetScope();
        var userContext = serviceScope.ServiceProvider.GetService<AuthDbContext>();
        var userManager = serviceScope.ServiceProvider.GetService<UserManager<IdentityUser>>();
        var roleManager = serviceScope.ServiceProvider.GetService<RoleManager<IdentityRole>>();
        var passwords = serviceScope.ServiceProvider.GetRequiredService<IConfiguration>().GetSection("SeedUserPasswords");

        // EnsureCreatedAsync builds the schema only when the database is absent; it applies no
        // migrations to an existing one.
        await userContext!.Database.EnsureCreatedAsync();

        var roles = new[] { "Admin", "Operator" };
        foreach (var role in roles)
        {
            var isRoleExist = await roleManager!.RoleExistsAsync(role);
            if (!isRoleExist)
            {
                await roleManager.CreateAsync(new IdentityRole(role));
            }
        }

        // Checks for any user at all, so once a single account exists no seed users are created
        // again, even if both seed accounts were removed.
        if (!userContext.Users.Any())
        {
            // Identity's CreateAsync reports a rejected password in its result instead of
            // throwing, so the user may not exist when it is looked up below.
            await userManager!.CreateAsync(new IdentityUser { Email = "admin@admin.example", UserName = "Admin" }, passwords["Admin"]!);
            await userManager!.CreateAsync(new IdentityUser { Email = "operator@operator.example", UserName = "Operator" }, passwords["Operator"]!);

            var user = await userManager.FindByEmailAsync("admin@admin.example");
            await userManager.AddToRoleAsync(user!, "Admin");

            var user2 = await userManager.FindByEmailAsync("operator@operator.example");
            await userManager.AddToRoleAsync(user2!, "Operator");
        }
    }
}
