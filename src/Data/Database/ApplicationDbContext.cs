/*
 * Maps the application's entities to tables in the PostgreSQL database that Program.cs configures.
 * Those are users, the history events of each user with the videos tied to each event, spoof
 * records, unidentified entries, roles and one settings row. OnModelCreating makes every relation
 * restrict deletion and lets two user columns be null. It seeds 29 roles and the settings row with
 * Id 1, which DbWork reads first by Id. The InitialCreate migration builds the same schema and
 * seed, so a change to this model needs a new migration, which Program.cs applies at start.
 */
using local_api.Models.Database;

namespace local_api.Data.Database;

public class ApplicationDbContext : DbContext
{
    public ApplicationDbContext(DbContextOptions<ApplicationDbContext> options) : base(options)
    {
    }

    /// <summary>
    /// Each event belongs to one user through UserId, and the relation below makes
    /// User.HistoryEvents its reverse, so events can be reached from either side.
    /// </summary>
    public DbSet<HistoryEvent> HistoryEvents { get; set; }
    public DbSet<HistoryVideo> HistoryVideos { get; set; }
    public DbSet<Roles> Roles { get; set; }
    /// <summary>
    /// The table takes this property's name, AppSettings, not the class name Settings, so renaming
    /// the property renames the table in the next migration.
    /// </summary>
    public DbSet<Settings> AppSettings { get; set; }
    public DbSet<UnIdentifiedUser> UnIdentifiedUser { get; set; }
    public DbSet<User> Users { get; set; }
    public DbSet<UserThatTriedToSpoof> UsersThatTriedToSpoof { get; set; }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Restrict makes the database refuse to delete a user who still has events, instead of
        // cascading, so the events must be removed first.
        modelBuilder.Entity<HistoryEvent>()
            .HasOne(h => h.User)
            .WithMany(u => u.HistoryEvents)
            .HasForeignKey(h => h.UserId)
            .OnDelete(DeleteBehavior.Restrict);

        // WithMany() with no argument gives HistoryEvent no collection of videos, so videos are
        // found only by querying HistoryVideos on HistoryEventId.
        modelBuilder.Entity<HistoryVideo>()
            .HasOne(v => v.HistoryEvent)
            .WithMany()
            .HasForeignKey(v => v.HistoryEventId)
            .OnDelete(DeleteBehavior.Restrict);

        modelBuilder.Entity<UserThatTriedToSpoof>()
            .HasOne(s => s.User)
            .WithMany()
            .HasForeignKey(s => s.UserId)
            .OnDelete(DeleteBehavior.Restrict);

        // These calls make PersonNumber and Role nullable columns, as the migration shows, so a
        // user can be stored without either.
        modelBuilder.Entity<User>(b =>
        {
            b.Property(u => u.PersonNumber).IsRequired(false);
            b.Property(u => u.Role).IsRequired(false);
        });

        // HasData rows need fixed Ids. EF compares them with its model snapshot, so editing a name
        // or an Id here turns into an update in the next migration, not a change at run time.
        modelBuilder.Entity<Roles>().ToTable("Roles").HasData(
            new Roles { Id = 1, Name = "КАПИТАН" },
            new Roles { Id = 2, Name = "СТАРШИЙ ПОМОЩНИК КАПИТАНА" },
            new Roles { Id = 3, Name = "2 ПОМОЩНИК КАПИТАНА" },
            new Roles { Id = 4, Name = "3 ПОМОЩНИК КАПИТАНА" },
            new Roles { Id = 5, Name = "СТАРШИЙ МЕХАНИК" },
            new Roles { Id = 6, Name = "2 МЕХАНИК" },
            new Roles { Id = 7, Name = "3 МЕХАНИК" },
            new Roles { Id = 8, Name = "4 МЕХАНИК" },
            new Roles { Id = 9, Name = "СТАРШИЙ ЭЛЕКТРОМЕХАНИК" },
            new Roles { Id = 10, Name = "2-Й ЭЛЕКТРОМЕХАНИК" },
            new Roles { Id = 11, Name = "3-Й ЭЛЕКТРОМЕХАНИК" },
            new Roles { Id = 12, Name = "БОЦМАН" },
            new Roles { Id = 13, Name = "СТАРШИЙ МАТРОС" },
            new Roles { Id = 14, Name = "МАТРОС 1 КЛАССА" },
            new Roles { Id = 15, Name = "СТАРШИЙ МОТОРИСТ-ГЭС" },
            new Roles { Id = 16, Name = "МОТОРИСТ 1 КЛАССА-ТОКАРЬ-КЛАДОВЩИК" },
            new Roles { Id = 17, Name = "МОТОРИСТ 1 КЛАССА-МАТРОС 1 КЛАССА" },
            new Roles { Id = 18, Name = "МОТОРИСТ 1 КЛАССА-ЭЛЕКТРИК 1 КЛАССА" },
            new Roles { Id = 19, Name = "ПОВАР-ПЕКАРЬ" },
            new Roles { Id = 20, Name = "БУФЕТЧИК-ДНЕВАЛЬНЫЙ" },
            new Roles { Id = 21, Name = "ПОМОЩНИК КАПИТАНА ПО РАДИОЭЛЕКТРОНИКЕ" },
            new Roles { Id = 22, Name = "ПОМОЩНИК КАПИТАНА" },
            new Roles { Id = 23, Name = "ДУБЛЕР СТАРШЕГО ЭЛЕКТРОМЕХАНИКА" },
            new Roles { Id = 24, Name = "СТАРШИЙ МАТРОС-СТАРШИНА БАРЖИ" },
            new Roles { Id = 25, Name = "ПРАКТИКАНТ МАШИН" },
            new Roles { Id = 26, Name = "ПРАКТИКАНТ ПАЛУБ" },
            new Roles { Id = 27, Name = "ПРАКТИКАНТ ЭЛЕКТРИК" },
            new Roles { Id = 28, Name = "ВАХТЕННЫЙ МАТРОС" },
            new Roles { Id = 29, Name = "МОТОРИСТ 1 КЛАССА-ГЭС" }
        );

        modelBuilder.Entity<Settings>(b =>
        {
            b.Property(s => s.AlcotesterAddress).IsRequired(false);
            b.Property(s => s.AliasName).IsRequired(false);
            b.Property(s => s.HostName).IsRequired(false);
            b.Property(s => s.SmtpServerAddress).IsRequired(false);
            b.Property(s => s.SmtpServerPass).IsRequired(false);
            b.Property(s => s.SmtpServerSendTo).IsRequired(false);
            b.Property(s => s.SmtpServerUser).IsRequired(false);
            b.Property(s => s.SyncServerAddress).IsRequired(false);
            b.Property(s => s.TabletAddress).IsRequired(false);
            // When an insert leaves ChangeTimeUtc out, the database fills it with the current
            // time, and the seeded row leaves it out.
            b.Property(s => s.ChangeTimeUtc).HasDefaultValueSql("CURRENT_TIMESTAMP");

            // Id 1 keeps this row first under DbWork's OrderBy(s => s.Id). Properties not set here
            // keep the values a new Settings object has, and those are what the migration inserts.
            b.HasData(new Settings
            {
                Id = 1,
                AlcotesterAddress = "http://192.168.1.105:80/cmd",
                TabletAddress = "http://192.168.1.102:80",
                EnableTemperature = true,
                EnableAlcohol = true,
                TimeOut = 10000,
                SmtpServerPort = 587,
                SyncInterval = 60000,
                SyncGetTime = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc),
                SyncSendTime = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc),
                SyncServerAddress = "http://localhost:8080",
                HostName = "PlaceholderName"
            });
        });
    }
}
