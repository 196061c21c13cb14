/*
 * Up builds the application database from nothing and Down removes it again. Up creates the seven
 * tables of ApplicationDbContext with their keys, restrict-on-delete foreign keys and indexes,
 * then inserts the settings row and 29 roles. Tables are created principals first: Users before
 * HistoryEvents and UsersThatTriedToSpoof, and HistoryEvents before HistoryVideos. They are
 * dropped dependents first, because a foreign key can only name a table that exists, and a table
 * can't be dropped while another table's key points at it. Program.cs applies this through
 * Database.Migrate, and EF Core records it in its history table so it runs once per database.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace local_api.Migrations
{
    /// <inheritdoc />
    public partial class InitialCreate : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // IdentityByDefaultColumn makes Id a PostgreSQL identity column. It generates a value
            // when none is given but still takes an explicit one, which the seeded Id 1 uses.
            // Columns with nullable: false must get a value on every insert, which is why the seed
            // row below lists them all. The four string[] properties become PostgreSQL text
            // arrays.
            migrationBuilder.CreateTable(
                name: "AppSettings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    TelegramAddress = table.Column<string>(type: "text", nullable: true),
                    AlcotesterAddress = table.Column<string>(type: "text", nullable: true),
                    TabletAddress = table.Column<string>(type: "text", nullable: true),
                    EnableTemperature = table.Column<bool>(type: "boolean", nullable: false),
                    EnableAlcohol = table.Column<bool>(type: "boolean", nullable: false),
                    TimeOut = table.Column<int>(type: "integer", nullable: false),
                    EnableTelegram = table.Column<bool>(type: "boolean", nullable: false),
                    EnableSmtp = table.Column<bool>(type: "boolean", nullable: false),
                    SmtpServerAddress = table.Column<string>(type: "text", nullable: true),
                    SmtpServerPort = table.Column<int>(type: "integer", nullable: false),
                    SmtpServerSendTo = table.Column<string>(type: "text", nullable: true),
                    SmtpServerUser = table.Column<string>(type: "text", nullable: true),
                    SmtpServerPass = table.Column<string>(type: "text", nullable: true),
                    EnableSync = table.Column<bool>(type: "boolean", nullable: false),
                    EnableUsersSync = table.Column<bool>(type: "boolean", nullable: false),
                    AllowNewRole = table.Column<bool>(type: "boolean", nullable: false),
                    SyncInterval = table.Column<int>(type: "integer", nullable: false),
                    SyncGetTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    SyncSendTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    SyncNoneCompleted = table.Column<bool>(type: "boolean", nullable: false),
                    SyncServerAddress = table.Column<string>(type: "text", nullable: true),
                    AliasName = table.Column<string>(type: "text", nullable: true),
                    DatePoverka = table.Column<string>(type: "text", nullable: false),
                    AlcotesterNumber = table.Column<string>(type: "text", nullable: false),
                    UserTimeout = table.Column<int>(type: "integer", nullable: false),
                    HostName = table.Column<string>(type: "text", nullable: true),
                    EnableTurniket = table.Column<bool>(type: "boolean", nullable: false),
                    AlcoMaxValueToOpenTurniket = table.Column<int>(type: "integer", nullable: false),
                    OpenTurniketForExtraProperty1 = table.Column<string[]>(type: "text[]", nullable: false),
                    OpenTurniketForExtraProperty2 = table.Column<string[]>(type: "text[]", nullable: false),
                    OpenTurniketForExtraProperty3 = table.Column<string[]>(type: "text[]", nullable: false),
                    OpenTurniketForRoles = table.Column<string[]>(type: "text[]", nullable: false),
                    Version = table.Column<string>(type: "text", nullable: false),
                    ComputerLocalIp = table.Column<string>(type: "text", nullable: false),
                    RouterExternalIp = table.Column<string>(type: "text", nullable: false),
                    EnableAutoUpdate = table.Column<bool>(type: "boolean", nullable: false),
                    ChangeTimeUtc = table.Column<DateTimeOffset>(type: "timestamp with time zone", nullable: true, defaultValueSql: "CURRENT_TIMESTAMP")
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppSettings", x => x.Id);
                });

            // Roles is a list of names only. Users.Role below is a plain text column with no
            // foreign key to this table, so a user's role is kept as a string, not as a Roles Id.
            migrationBuilder.CreateTable(
                name: "Roles",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Name = table.Column<string>(type: "text", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Roles", x => x.Id);
                });

            // Has no foreign key to any table, so its rows live apart from Users. Only ChangeTime
            // may be null.
            migrationBuilder.CreateTable(
                name: "UnIdentifiedUser",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    UrlFoto = table.Column<string>(type: "text", nullable: false),
                    DateTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    ChangeTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    LifeEnd = table.Column<DateTime>(type: "timestamp with time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UnIdentifiedUser", x => x.Id);
                });

            // Id is text with no value generation, so whatever adds a user must supply it; the
            // tests use a Guid string. Status is an integer, the form EF Core gives an enum by
            // default. PersonNumber, Role, ChangeTime and LastPassTime are the only columns that
            // may be null.
            migrationBuilder.CreateTable(
                name: "Users",
                columns: table => new
                {
                    Id = table.Column<string>(type: "text", nullable: false),
                    Name = table.Column<string>(type: "text", nullable: false),
                    Sex = table.Column<string>(type: "text", nullable: false),
                    UrlFoto = table.Column<string>(type: "text", nullable: false),
                    IdTerminal = table.Column<string>(type: "text", nullable: false),
                    Synchronized = table.Column<bool>(type: "boolean", nullable: false),
                    PersonNumber = table.Column<string>(type: "text", nullable: true),
                    Role = table.Column<string>(type: "text", nullable: true),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    ChangeTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    LastPassTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    ExtraProperty1 = table.Column<string>(type: "text", nullable: false),
                    ExtraProperty2 = table.Column<string>(type: "text", nullable: false),
                    ExtraProperty3 = table.Column<string>(type: "text", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Users", x => x.Id);
                });

            // UserId is NOT NULL, so every event must name an existing user. Temperature is kept
            // as text and Alcohol as double precision. Status, like the user's, is stored as an
            // integer.
            migrationBuilder.CreateTable(
                name: "HistoryEvents",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    UserId = table.Column<string>(type: "text", nullable: false),
                    Temperature = table.Column<string>(type: "text", nullable: false),
                    Alcohol = table.Column<double>(type: "double precision", nullable: false),
                    Status = table.Column<int>(type: "integer", nullable: false),
                    DateTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    Synchronized = table.Column<bool>(type: "boolean", nullable: false),
                    ManyFaces = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_HistoryEvents", x => x.Id);
                    // ON DELETE RESTRICT rejects deleting a user who still has events. PostgreSQL
                    // checks it right away, not at the end of the transaction as it may for NO
                    // ACTION.
                    table.ForeignKey(
                        name: "FK_HistoryEvents_Users_UserId",
                        column: x => x.UserId,
                        principalTable: "Users",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Created after Users because its UserId key points there. Name is a column of its own
            // beside that key.
            migrationBuilder.CreateTable(
                name: "UsersThatTriedToSpoof",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    UserId = table.Column<string>(type: "text", nullable: false),
                    Name = table.Column<string>(type: "text", nullable: false),
                    DateTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UsersThatTriedToSpoof", x => x.Id);
                    // The same restrict rule as for events: a user with spoof rows can't be
                    // deleted until those rows are gone.
                    table.ForeignKey(
                        name: "FK_UsersThatTriedToSpoof_Users_UserId",
                        column: x => x.UserId,
                        principalTable: "Users",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Created last because its key points at HistoryEvents. VideoDateTime is required and
            // SentTime may be null.
            migrationBuilder.CreateTable(
                name: "HistoryVideos",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    FilePath = table.Column<string>(type: "text", nullable: false),
                    HistoryEventId = table.Column<int>(type: "integer", nullable: false),
                    Synchronized = table.Column<bool>(type: "boolean", nullable: false),
                    VideoDateTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    SentTime = table.Column<DateTime>(type: "timestamp with time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_HistoryVideos", x => x.Id);
                    // With Restrict on both links, removing a user takes three steps in order:
                    // delete the user's videos, then the user's events, then the user.
                    table.ForeignKey(
                        name: "FK_HistoryVideos_HistoryEvents_HistoryEventId",
                        column: x => x.HistoryEventId,
                        principalTable: "HistoryEvents",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // The two arrays pair up by position. Id gets 1, the 25th column SmtpServerPort gets
            // 587, and the 35th, TimeOut, gets 10000. Adding a column to one array without a value
            // at the same place in the other shifts every later value. ChangeTimeUtc is not
            // listed, so the database fills it with the time the migration ran.
            migrationBuilder.InsertData(
                table: "AppSettings",
                columns: new[] { "Id", "AlcoMaxValueToOpenTurniket", "AlcotesterAddress", "AlcotesterNumber", "AliasName", "AllowNewRole", "ComputerLocalIp", "DatePoverka", "EnableAlcohol", "EnableAutoUpdate", "EnableSmtp", "EnableSync", "EnableTelegram", "EnableTemperature", "EnableTurniket", "EnableUsersSync", "HostName", "OpenTurniketForExtraProperty1", "OpenTurniketForExtraProperty2", "OpenTurniketForExtraProperty3", "OpenTurniketForRoles", "RouterExternalIp", "SmtpServerAddress", "SmtpServerPass", "SmtpServerPort", "SmtpServerSendTo", "SmtpServerUser", "SyncGetTime", "SyncInterval", "SyncNoneCompleted", "SyncSendTime", "SyncServerAddress", "TabletAddress", "TelegramAddress", "TimeOut", "UserTimeout", "Version" },
                values: new object[] { 1, 0, "http://192.168.1.105:80/cmd", "", "", false, "", "", true, false, false, false, false, true, false, false, "PlaceholderName", new string[0], new string[0], new string[0], new string[0], "", "", "", 587, "", "", new DateTime(2000, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc), 60000, false, new DateTime(2000, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc), "http://localhost:8080", "http://192.168.1.102:80", "", 10000, 0, "" });

            // Each row of the two-dimensional array is one Id and Name pair. The Ids match the
            // HasData calls in ApplicationDbContext, so EF sees no difference between the model
            // and this data.
            migrationBuilder.InsertData(
                table: "Roles",
                columns: new[] { "Id", "Name" },
                values: new object[,]
                {
                    { 1, "КАПИТАН" },
                    { 2, "СТАРШИЙ ПОМОЩНИК КАПИТАНА" },
                    { 3, "2 ПОМОЩНИК КАПИТАНА" },
                    { 4, "3 ПОМОЩНИК КАПИТАНА" },
                    { 5, "СТАРШИЙ МЕХАНИК" },
                    { 6, "2 МЕХАНИК" },
                    { 7, "3 МЕХАНИК" },
                    { 8, "4 МЕХАНИК" },
                    { 9, "СТАРШИЙ ЭЛЕКТРОМЕХАНИК" },
                    { 10, "2-Й ЭЛЕКТРОМЕХАНИК" },
                    { 11, "3-Й ЭЛЕКТРОМЕХАНИК" },
                    { 12, "БОЦМАН" },
                    { 13, "СТАРШИЙ МАТРОС" },
                    { 14, "МАТРОС 1 КЛАССА" },
                    { 15, "СТАРШИЙ МОТОРИСТ-ГЭС" },
                    { 16, "МОТОРИСТ 1 КЛАССА-ТОКАРЬ-КЛАДОВЩИК" },
                    { 17, "МОТОРИСТ 1 КЛАССА-МАТРОС 1 КЛАССА" },
                    { 18, "МОТОРИСТ 1 КЛАССА-ЭЛЕКТРИК 1 КЛАССА" },
                    { 19, "ПОВАР-ПЕКАРЬ" },
                    { 20, "БУФЕТЧИК-ДНЕВАЛЬНЫЙ" },
                    { 21, "ПОМОЩНИК КАПИТАНА ПО РАДИОЭЛЕКТРОНИКЕ" },
                    { 22, "ПОМОЩНИК КАПИТАНА" },
                    { 23, "ДУБЛЕР СТАРШЕГО ЭЛЕКТРОМЕХАНИКА" },
                    { 24, "СТАРШИЙ МАТРОС-СТАРШИНА БАРЖИ" },
                    { 25, "ПРАКТИКАНТ МАШИН" },
                    { 26, "ПРАКТИКАНТ ПАЛУБ" },
                    { 27, "ПРАКТИКАНТ ЭЛЕКТРИК" },
                    { 28, "ВАХТЕННЫЙ МАТРОС" },
                    { 29, "МОТОРИСТ 1 КЛАССА-ГЭС" }
                });

            // Indexes on each foreign key column speed up lookups by user or by event, and the
            // restrict checks when a user or event is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_HistoryEvents_UserId",
                table: "HistoryEvents",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_HistoryVideos_HistoryEventId",
                table: "HistoryVideos",
                column: "HistoryEventId");

            migrationBuilder.CreateIndex(
                name: "IX_UsersThatTriedToSpoof_UserId",
                table: "UsersThatTriedToSpoof",
                column: "UserId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // AppSettings and Roles have no keys pointing in or out, so they can go in any order.
            migrationBuilder.DropTable(
                name: "AppSettings");

            // HistoryVideos goes before HistoryEvents, whose Id it references.
            migrationBuilder.DropTable(
                name: "HistoryVideos");

            migrationBuilder.DropTable(
                name: "Roles");

            migrationBuilder.DropTable(
                name: "UnIdentifiedUser");

            // UsersThatTriedToSpoof and HistoryEvents both reference Users, so both are dropped
            // before it.
            migrationBuilder.DropTable(
                name: "UsersThatTriedToSpoof");

            migrationBuilder.DropTable(
                name: "HistoryEvents");

            // Users goes last because both remaining dependents have already been dropped.
            migrationBuilder.DropTable(
                name: "Users");
        }
    }
}
