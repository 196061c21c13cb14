/*
 * Records the Entity Framework Core model of ApplicationDbContext for PostgreSQL: seven entity
 * types with their column types, keys, indexes, table names and seed rows, followed by the
 * relationships between users, history events, history videos and spoof records. EF Core
 * migrations tooling compares the current model against this snapshot to work out what a new
 * migration must change, so the two have to agree. Entities are named by string rather than by CLR
 * type, which keeps the snapshot independent of the entity classes but means a renamed class shows
 * up as a dropped table plus a new one.
 */
#pragma warning disable 1591

namespace local_api.Migrations
{
    [global::Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(global::local_api.Data.Database.ApplicationDbContext))]
    partial class ApplicationDbContextModelSnapshot : global::Microsoft.EntityFrameworkCore.Infrastructure.ModelSnapshot
    {
        /// <summary>
        /// Declares each entity's properties, key, index and table first, and only then adds the
        /// foreign keys in a second block per entity. This means every relationship refers to
        /// entities whose keys are already set up.
        /// </summary>
        protected override void BuildModel(global::Microsoft.EntityFrameworkCore.ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // 63 is PostgreSQL's limit on identifier length. EF uses it when it shortens long
            // constraint and index names that it builds from table and column names.
            modelBuilder
                .HasAnnotation("ProductVersion", "8.0.8")
                .HasAnnotation("Relational:MaxIdentifierLength", 63);

            // Sets identity-by-default as the key strategy for integer keys. PostgreSQL fills the
            // Id on insert when none is given, but still accepts an explicit value, which is what
            // lets the seed rows below carry fixed Ids.
            global::Microsoft.EntityFrameworkCore.NpgsqlModelBuilderExtensions.UseIdentityByDefaultColumns(modelBuilder);

            // One row per recorded pass event. Alcohol is a double precision number, while
            // Temperature is required text, so any code reading it back gets a string, not a
            // number.
            modelBuilder.Entity("local_api.Models.Database.HistoryEvent", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .UseIdentityByDefaultColumn();

                    b.Property<double>("Alcohol")
                        .HasColumnType("double precision");

                    // Stored as timestamp with time zone, an absolute instant, like every DateTime
                    // column in this model.
                    b.Property<DateTime>("DateTime")
                        .HasColumnType("timestamp with time zone");

                    b.Property<bool>("ManyFaces")
                        .HasColumnType("boolean");

                    // Status is a plain integer column with no check constraint, so the database
                    // accepts any int value.
                    b.Property<int>("Status")
                        .HasColumnType("integer");

                    b.Property<bool>("Synchronized")
                        .HasColumnType("boolean");

                    // Temperature and UserId are required, so they are NOT NULL; an event with no
                    // user cannot be stored.
                    b.Property<string>("Temperature")
                        .IsRequired()
                        .HasColumnType("text");

                    // This is a text foreign key to the text Id of User; see the relationship
                    // block near the end.
                    b.Property<string>("UserId")
                        .IsRequired()
                        .HasColumnType("text");

                    b.HasKey("Id");

                    // The index on UserId supports per-user lookups and the foreign key's restrict
                    // check when a user is deleted.
                    b.HasIndex("UserId");

                    b.ToTable("HistoryEvents");
                });

            // Each row records a video file by path and belongs to exactly one history event
            // through the required HistoryEventId. The database holds only the path, not the file.
            modelBuilder.Entity("local_api.Models.Database.HistoryVideo", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .UseIdentityByDefaultColumn();

                    // FilePath is required text. Nothing in the model checks that the file at that
                    // path exists.
                    b.Property<string>("FilePath")
                        .IsRequired()
                        .HasColumnType("text");

                    b.Property<int>("HistoryEventId")
                        .HasColumnType("integer");

                    // SentTime is nullable unlike VideoDateTime, so a row can exist before any
                    // send time has been set.
                    b.Property<DateTime?>("SentTime")
                        .HasColumnType("timestamp with time zone");

                    // Synchronized is a non-nullable boolean with no database default on this
                    // table, as on HistoryEvent and User, so its value comes from the entity on
                    // insert.
                    b.Property<bool>("Synchronized")
                        .HasColumnType("boolean");

                    b.Property<DateTime>("VideoDateTime")
                        .HasColumnType("timestamp with time zone");

                    b.HasKey("Id");

                    // The index on HistoryEventId backs the foreign key to HistoryEvent and
                    // lookups of an event's videos.
                    b.HasIndex("HistoryEventId");

                    b.ToTable("HistoryVideos");
                });

            // A lookup table of role names, seeded with 29 rows numbered 1 to 29.
            modelBuilder.Entity("local_api.Models.Database.Roles", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .UseIdentityByDefaultColumn();

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("text");

                    b.HasKey("Id");

                    // The second argument is the schema; null leaves the table in the connection's
                    // default schema.
                    b.ToTable("Roles", (string)null);

                    // Seed rows are part of the model and are matched by their explicit Id.
                    // Editing, adding or removing one makes the next migration emit an update,
                    // insert or delete for that Id. User.Role is a plain text column with no
                    // foreign key to this table, so the schema does not tie users to these rows.
                    b.HasData(
                        new
                        {
                            Id = 1,
                            Name = "КАПИТАН"
                        },
                        new
                        {
                            Id = 2,
                            Name = "СТАРШИЙ ПОМОЩНИК КАПИТАНА"
                        },
                        new
                        {
                            Id = 3,
                            Name = "2 ПОМОЩНИК КАПИТАНА"
                        },
                        new
                        {
                            Id = 4,
                            Name = "3 ПОМОЩНИК КАПИТАНА"
                        },
                        new
                        {
                            Id = 5,
                            Name = "СТАРШИЙ МЕХАНИК"
                        },
                        new
                        {
                            Id = 6,
                            Name = "2 МЕХАНИК"
                        },
                        new
                        {
                            Id = 7,
                            Name = "3 МЕХАНИК"
                        },
                        new
                        {
                            Id = 8,
                            Name = "4 МЕХАНИК"
                        },
                        new
                        {
                            Id = 9,
                            Name = "СТАРШИЙ ЭЛЕКТРОМЕХАНИК"
                        },
                        new
                        {
                            Id = 10,
                            Name = "2-Й ЭЛЕКТРОМЕХАНИК"
                        },
                        new
                        {
                            Id = 11,
                            Name = "3-Й ЭЛЕКТРОМЕХАНИК"
                        },
                        new
                        {
                            Id = 12,
                            Name = "БОЦМАН"
                        },
                        new
                        {
                            Id = 13,
                            Name = "СТАРШИЙ МАТРОС"
                        },
                        new
                        {
                            Id = 14,
                            Name = "МАТРОС 1 КЛАССА"
                        },
                        new
                        {
                            Id = 15,
                            Name = "СТАРШИЙ МОТОРИСТ-ГЭС"
                        },
                        new
                        {
                            Id = 16,
                            Name = "МОТОРИСТ 1 КЛАССА-ТОКАРЬ-КЛАДОВЩИК"
                        },
                        new
                        {
                            Id = 17,
                            Name = "МОТОРИСТ 1 КЛАССА-МАТРОС 1 КЛАССА"
                        },
                        new
                        {
                            Id = 18,
                            Name = "МОТОРИСТ 1 КЛАССА-ЭЛЕКТРИК 1 КЛАССА"
                        },
                        new
                        {
                            Id = 19,
                            Name = "ПОВАР-ПЕКАРЬ"
                        },
                        new
                        {
                            Id = 20,
                            Name = "БУФЕТЧИК-ДНЕВАЛЬНЫЙ"
                        },
                        new
                        {
                            Id = 21,
                            Name = "ПОМОЩНИК КАПИТАНА ПО РАДИОЭЛЕКТРОНИКЕ"
                        },
                        new
                        {
                            Id = 22,
                            Name = "ПОМОЩНИК КАПИТАНА"
                        },
                        new
                        {
                            Id = 23,
                            Name = "ДУБЛЕР СТАРШЕГО ЭЛЕКТРОМЕХАНИКА"
                        },
                        new
                        {
                            Id = 24,
                            Name = "СТАРШИЙ МАТРОС-СТАРШИНА БАРЖИ"
                        },
                        new
                        {
                            Id = 25,
                            Name = "ПРАКТИКАНТ МАШИН"
                        },
                        new
                        {
                            Id = 26,
                            Name = "ПРАКТИКАНТ ПАЛУБ"
                        },
                        new
                        {
                            Id = 27,
                            Name = "ПРАКТИКАНТ ЭЛЕКТРИК"
                        },
                        new
                        {
                            Id = 28,
                            Name = "ВАХТЕННЫЙ МАТРОС"
                        },
                        new
                        {
                            Id = 29,
                            Name = "МОТОРИСТ 1 КЛАССА-ГЭС"
                        });
                });

            // Application configuration stored in table AppSettings, with one seeded row of Id 1
            // that holds the defaults read by code such as SendLoops (EnableAlcohol,
            // EnableTemperature).
            modelBuilder.Entity("local_api.Models.Database.Settings", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .UseIdentityByDefaultColumn();

                    // AlcoMaxValueToOpenTurniket is an integer, while alcohol readings elsewhere
                    // in the model are double precision.
                    b.Property<int>("AlcoMaxValueToOpenTurniket")
                        .HasColumnType("integer");

                    b.Property<string>("AlcotesterAddress")
                        .HasColumnType("text");

                    b.Property<string>("AlcotesterNumber")
                        .IsRequired()
                        .HasColumnType("text");

                    b.Property<string>("AliasName")
                        .HasColumnType("text");

                    b.Property<bool>("AllowNewRole")
                        .HasColumnType("boolean");

                    // ValueGeneratedOnAdd together with a CURRENT_TIMESTAMP default means
                    // PostgreSQL supplies the time when an insert leaves this column unset. A
                    // database default applies only on insert, so updates keep the old value
                    // unless code sets it.
                    b.Property<DateTimeOffset?>("ChangeTimeUtc")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("timestamp with time zone")
                        .HasDefaultValueSql("CURRENT_TIMESTAMP");

                    b.Property<string>("ComputerLocalIp")
                        .IsRequired()
                        .HasColumnType("text");

                    b.Property<string>("DatePoverka")
                        .IsRequired()
                        .HasColumnType("text");

                    // The Enable flags are non-nullable booleans. Each one needs a value on every
                    // row and takes it from the seed row or from the entity.
                    b.Property<bool>("EnableAlcohol")
                        .HasColumnType("boolean");

                    b.Property<bool>("EnableAutoUpdate")
                        .HasColumnType("boolean");

                    b.Property<bool>("EnableSmtp")
                        .HasColumnType("boolean");

                    b.Property<bool>("EnableSync")
                        .HasColumnType("boolean");

                    b.Property<bool>("EnableTelegram")
                        .HasColumnType("boolean");

                    b.Property<bool>("EnableTemperature")
                        .HasColumnType("boolean");

                    b.Property<bool>("EnableTurniket")
                        .HasColumnType("boolean");

                    b.Property<bool>("EnableUsersSync")
                        .HasColumnType("boolean");

                    b.Property<string>("HostName")
                        .HasColumnType("text");

                    b.Property<bool>("NewSyncEnabled")
                        .HasColumnType("boolean");

                    // The four OpenTurniketFor columns are PostgreSQL text arrays. They are
                    // required, so they are seeded as empty arrays rather than null.
                    b.Property<string[]>("OpenTurniketForExtraProperty1")
                        .IsRequired()
                        .HasColumnType("text[]");

                    b.Property<string[]>("OpenTurniketForExtraProperty2")
                        .IsRequired()
                        .HasColumnType("text[]");

                    b.Property<string[]>("OpenTurniketForExtraProperty3")
                        .IsRequired()
                        .HasColumnType("text[]");

                    b.Property<string[]>("OpenTurniketForRoles")
                        .IsRequired()
                        .HasColumnType("text[]");

                    b.Property<string>("RouterExternalIp")
                        .IsRequired()
                        .HasColumnType("text");

                    b.Property<string>("SmtpServerAddress")
                        .HasColumnType("text");

                    b.Property<string>("SmtpServerPass")
                        .HasColumnType("text");

                    b.Property<int>("SmtpServerPort")
                        .HasColumnType("integer");

                    b.Property<string>("SmtpServerSendTo")
                        .HasColumnType("text");

                    b.Property<string>("SmtpServerUser")
                        .HasColumnType("text");

                    // The two sync time columns are nullable, but the seed row sets both to a
                    // fixed DateTimeKind.Utc value instead of leaving them null.
                    b.Property<DateTime?>("SyncGetTime")
                        .HasColumnType("timestamp with time zone");

                    b.Property<int>("SyncInterval")
                        .HasColumnType("integer");

                    b.Property<bool>("SyncNoneCompleted")
                        .HasColumnType("boolean");

                    b.Property<DateTime?>("SyncSendTime")
                        .HasColumnType("timestamp with time zone");

                    b.Property<string>("SyncServerAddress")
                        .HasColumnType("text");

                    b.Property<string>("TabletAddress")
                        .HasColumnType("text");

                    b.Property<string>("TelegramAddress")
                        .HasColumnType("text");

                    // TimeOut, UserTimeout and SyncInterval are plain integers. Their meaning
                    // comes from the code that reads them, not from the schema.
                    b.Property<int>("TimeOut")
                        .HasColumnType("integer");

                    b.Property<int>("UserTimeout")
                        .HasColumnType("integer");

                    b.Property<string>("Version")
                        .IsRequired()
                        .HasColumnType("text");

                    b.HasKey("Id");

                    b.ToTable("AppSettings");

                    // Because the seed row is matched by Id 1, changing any value here makes the
                    // next migration emit an update of row 1. That update overwrites whatever the
                    // column holds in an existing database at that time, including settings
                    // changed at runtime.
                    b.HasData(
                        new
                        {
                            Id = 1,
                            AlcoMaxValueToOpenTurniket = 0,
                            AlcotesterAddress = "http://192.168.1.105:80/cmd",
                            AlcotesterNumber = "",
                            AliasName = "",
                            AllowNewRole = false,
                            ComputerLocalIp = "",
                            DatePoverka = "",
                            EnableAlcohol = true,
                            EnableAutoUpdate = false,
                            EnableSmtp = false,
                            EnableSync = false,
                            EnableTelegram = false,
                            EnableTemperature = true,
                            EnableTurniket = false,
                            EnableUsersSync = false,
                            HostName = "PlaceholderName",
                            NewSyncEnabled = false,
                            OpenTurniketForExtraProperty1 = new string[0],
                            OpenTurniketForExtraProperty2 = new string[0],
                            OpenTurniketForExtraProperty3 = new string[0],
                            OpenTurniketForRoles = new string[0],
                            RouterExternalIp = "",
                            SmtpServerAddress = "",
                            SmtpServerPass = "",
                            SmtpServerPort = 587,
                            SmtpServerSendTo = "",
                            SmtpServerUser = "",
                            SyncGetTime = new DateTime(2000, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc),
                            SyncInterval = 60000,
                            SyncNoneCompleted = false,
                            SyncSendTime = new DateTime(2000, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc),
                            SyncServerAddress = "http://localhost:8080",
                            TabletAddress = "http://192.168.1.102:80",
                            TelegramAddress = "",
                            TimeOut = 10000,
                            UserTimeout = 0,
                            Version = ""
                        });
                });

            // Rows for faces that were not matched to a user: a photo URL, a capture time, a
            // LifeEnd time and an optional change time. The table has no relationship to any other
            // entity.
            modelBuilder.Entity("local_api.Models.Database.UnIdentifiedUser", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .UseIdentityByDefaultColumn();

                    b.Property<DateTime?>("ChangeTime")
                        .HasColumnType("timestamp with time zone");

                    b.Property<DateTime>("DateTime")
                        .HasColumnType("timestamp with time zone");

                    // LifeEnd is a required timestamp. Nothing in this model removes rows when it
                    // passes.
                    b.Property<DateTime>("LifeEnd")
                        .HasColumnType("timestamp with time zone");

                    b.Property<string>("UrlFoto")
                        .IsRequired()
                        .HasColumnType("text");

                    b.HasKey("Id");

                    b.ToTable("UnIdentifiedUser");
                });

            // The key is text and, unlike the integer keys, has no value generation. Every insert
            // must supply the Id, and the events and spoof records that reference a user use this
            // value.
            modelBuilder.Entity("local_api.Models.Database.User", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("text");

                    b.Property<DateTime?>("ChangeTime")
                        .HasColumnType("timestamp with time zone");

                    // The three ExtraProperty columns are required text, so a user row needs all
                    // three, even if they are empty strings.
                    b.Property<string>("ExtraProperty1")
                        .IsRequired()
                        .HasColumnType("text");

                    b.Property<string>("ExtraProperty2")
                        .IsRequired()
                        .HasColumnType("text");

                    b.Property<string>("ExtraProperty3")
                        .IsRequired()
                        .HasColumnType("text");

                    b.Property<string>("IdTerminal")
                        .IsRequired()
                        .HasColumnType("text");

                    b.Property<DateTime?>("LastPassTime")
                        .HasColumnType("timestamp with time zone");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("text");

                    // PersonNumber and Role are the only nullable text columns on User.
                    b.Property<string>("PersonNumber")
                        .HasColumnType("text");

                    b.Property<string>("Role")
                        .HasColumnType("text");

                    b.Property<string>("Sex")
                        .IsRequired()
                        .HasColumnType("text");

                    // Status and Synchronized are stored as plain integer and boolean columns,
                    // with no constraint on the values.
                    b.Property<int>("Status")
                        .HasColumnType("integer");

                    b.Property<bool>("Synchronized")
                        .HasColumnType("boolean");

                    b.Property<string>("UrlFoto")
                        .IsRequired()
                        .HasColumnType("text");

                    b.HasKey("Id");

                    b.ToTable("Users");
                });

            // Rows naming a user who was flagged by the check, with a time and a Name column kept
            // next to the required UserId. The name can therefore differ from the user's current
            // name.
            modelBuilder.Entity("local_api.Models.Database.UserThatTriedToSpoof", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer")
                        .UseIdentityByDefaultColumn();

                    b.Property<DateTime>("DateTime")
                        .HasColumnType("timestamp with time zone");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("text");

                    b.Property<string>("UserId")
                        .IsRequired()
                        .HasColumnType("text");

                    b.HasKey("Id");

                    // The index on UserId backs the foreign key to User and per-user lookups.
                    b.HasIndex("UserId");

                    b.ToTable("UsersThatTriedToSpoof");
                });

            // This is a required many-to-one link from HistoryEvent to User with Restrict.
            // Deleting a user who still has events fails instead of cascading, so those events
            // must be removed or reassigned first.
            modelBuilder.Entity("local_api.Models.Database.HistoryEvent", b =>
                {
                    b.HasOne("local_api.Models.Database.User", "User")
                        .WithMany("HistoryEvents")
                        .HasForeignKey("UserId")
                        .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation("User");
                });

            // WithMany() with no argument means HistoryEvent has no collection of its videos.
            // Videos are reached by querying on HistoryEventId or through this HistoryEvent
            // navigation. Restrict blocks deleting an event while videos still point at it.
            modelBuilder.Entity("local_api.Models.Database.HistoryVideo", b =>
                {
                    b.HasOne("local_api.Models.Database.HistoryEvent", "HistoryEvent")
                        .WithMany()
                        .HasForeignKey("HistoryEventId")
                        .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation("HistoryEvent");
                });

            // This link to User has no inverse collection either, and it is also Restrict. A user
            // with spoof records cannot be deleted until those rows are gone.
            modelBuilder.Entity("local_api.Models.Database.UserThatTriedToSpoof", b =>
                {
                    b.HasOne("local_api.Models.Database.User", "User")
                        .WithMany()
                        .HasForeignKey("UserId")
                        .OnDelete(global::Microsoft.EntityFrameworkCore.DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation("User");
                });

            // This is the inverse side of the HistoryEvent.User link: User.HistoryEvents and
            // HistoryEvent.User describe the same UserId foreign key, so loading either side fills
            // the other for tracked entities.
            modelBuilder.Entity("local_api.Models.Database.User", b =>
                {
                    b.Navigation("HistoryEvents");
                });
#pragma warning restore 612, 618
        }
    }
}
