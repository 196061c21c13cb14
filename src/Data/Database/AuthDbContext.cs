using Microsoft.AspNetCore.Identity.EntityFrameworkCore;

namespace local_api.Data.Database;

/// <summary>
/// The login accounts and their roles, in a database of their own: SeedUser creates it with
/// EnsureCreatedAsync.
/// </summary>
public class AuthDbContext : IdentityDbContext
{
    public AuthDbContext(DbContextOptions<AuthDbContext> options) : base(options)
    {
    }
}
