/*
 * Sets up and runs the local API with console logging, two PostgreSQL connections (application
 * data and login accounts), Identity, SignalR, and the HTTP, Telegram, report and update services.
 * Before serving, it hands the provider to ServiceActivator, applies pending migrations to the
 * application database and seeds the login accounts. It then serves the hub at /hub.
 */
using client_api.Hubs;
using local_api.Configuration;
using local_api.Data.Database;
using local_api.Models.Seeding;
using local_api.Service;
using local_api.Service.Abstract;
using Microsoft.AspNetCore.Identity;
using Serilog;

Log.Logger = new LoggerConfiguration().WriteTo.Console().CreateLogger();

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddSerilog();

builder.Services.Configure<AppSettingsOptions>(builder.Configuration.GetSection("AppSettings"));
builder.Services.AddDbContext<ApplicationDbContext>(options =>
    options.UseNpgsql(builder.Configuration.GetConnectionString("DefaultConnection")));
builder.Services.AddDbContext<AuthDbContext>(options =>
    options.UseNpgsql(builder.Configuration.GetConnectionString("AuthConnection")));
builder.Services.AddIdentity<IdentityUser, IdentityRole>().AddEntityFrameworkStores<AuthDbContext>();
builder.Services.AddSignalR();
builder.Services.AddSingleton<HttpService>();
builder.Services.AddSingleton<ITelegramNotificationService, TelegramNotificationService>();
builder.Services.AddScoped<IReportService, ReportService>();
builder.Services.AddHostedService<UpdateAutomaticService>();

var app = builder.Build();

// This must run before anything calls ServiceActivator.GetScope, including DbWork, because
// GetScope returns null until a provider is set.
ServiceActivator.Configure(app.Services);
using (var scope = app.Services.CreateScope())
{
    scope.ServiceProvider.GetRequiredService<ApplicationDbContext>().Database.Migrate();
}
await SeedUser.Initialize(app.Logger);

// The folder of the Telegram queue file; the service is resolved here so that its queue is
// loaded and its retry loop runs from the start.
Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "records"));
app.Services.GetRequiredService<ITelegramNotificationService>();

app.MapHub<SignalRHub>("/hub");

app.Run();

public partial class Program;
