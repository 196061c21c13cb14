extern alias TelegramApi;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using local_api.Models.Dto;
using local_api.Service.Abstract;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace local_api.Tests;

/// <summary>
/// The program's own ITelegramNotificationService, with the settings row's TelegramAddress pointed
/// at the stand-in of stubs/TelegramApi on 127.0.0.1.
/// </summary>
[Collection("app")]
public class TelegramTests(AppFixture app) : IDisposable
{
    /// <summary>
    /// A fresh temp folder per test instance, so files written for one test never show up in
    /// another test's Received.
    /// </summary>
    private readonly string _received = Directory.CreateTempSubdirectory("telegram_received").FullName;
    private WebApplicationFactory<TelegramApi::Program>? _server;

    private ITelegramNotificationService Telegram =>
        app.Factory.Services.GetRequiredService<ITelegramNotificationService>();

    private static int FreePort()
    {
        // Port 0 lets the OS pick a free port. The listener is stopped right away so the server
        // can bind that port later.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private void StartServer(int port)
    {
        _server = new WebApplicationFactory<TelegramApi::Program>()
            .WithWebHostBuilder(builder => builder.UseSetting("ReceivedFolder", _received));
        // Makes the factory listen on a real loopback socket rather than an in-memory server, so
        // the app's own HTTP calls can reach it.
        _server.UseKestrel(options => options.Listen(IPAddress.Loopback, port));
        _server.StartServer();
    }

    private Task PointSettingsAt(int port) => app.UseDb(db => db.AppSettings
        .ExecuteUpdateAsync(s => s.SetProperty(x => x.TelegramAddress, $"http://127.0.0.1:{port}")));

    private List<AlcoEventDto> Received()
    {
        var file = Path.Combine(_received, "notifications.jsonl");
        // Returns an empty list before the server has written anything, so the polling loop can
        // call it early.
        return File.Exists(file)
            ? File.ReadAllLines(file).Select(l => JsonSerializer.Deserialize<AlcoEventDto>(l, JsonSerializerOptions.Web)!).ToList()
            : [];
    }

    private static AlcoEventDto Notification(int innerId) => new()
    {
        InnerId = innerId, Name = "Иванов И.И.", Role = "БОЦМАН", Alcohol = 0.4,
        DateTime = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc), HostName = "checkpoint-1"
    };

    private string QueueFile() => File.ReadAllText(Path.Combine(app.Home, "records", "queue.json"));

    [Fact]
    public async Task Notifications_and_videos_reach_the_notification_server()
    {
        var port = FreePort();
        StartServer(port);
        await PointSettingsAt(port);

        var sent = Notification(101);
        await Telegram.SendNotification(sent);
        var got = Assert.Single(Received(), n => n.InnerId == 101);
        // strict: true requires every property to round-trip, the UTC DateTime included.
        Assert.Equivalent(sent, got, strict: true);

        var video = Path.Combine(_received, $"video_{Guid.NewGuid():N}.mp4");
        byte[] bytes = [0, 1, 2, 3, 255, 42];
        await File.WriteAllBytesAsync(video, bytes);
        // The server keeps a copy under videos/ with the same file name, plus a .json file holding
        // the dto.
        await Telegram.SendVideo(new VideoEventDto { FilePath = video, InnerId = 101 });
        var saved = Path.Combine(_received, "videos", Path.GetFileName(video));
        Assert.Equal(bytes, await File.ReadAllBytesAsync(saved));
        var dto = JsonSerializer.Deserialize<VideoEventDto>(await File.ReadAllTextAsync(saved + ".json"), JsonSerializerOptions.Web)!;
        Assert.Equal(101, dto.InnerId);
    }

    [Fact]
    public async Task A_notification_that_failed_waits_in_the_queue_file_until_the_server_listens()
    {
        var port = FreePort();
        // Nothing listens on this port yet, so the send fails and the notification must land in
        // the queue file.
        await PointSettingsAt(port);

        await Telegram.SendNotification(Notification(202));
        // The match text has a space after the colon, so the queue file is expected to be indented
        // JSON, unlike the one-line-per-object notifications file.
        Assert.Contains("\"InnerId\": 202", QueueFile());

        StartServer(port);
        // The test sends nothing further. It polls every 500 ms, for at most 90 s, until the app's
        // own retry has both delivered 202 and removed it from the queue.
        var deadline = DateTime.UtcNow.AddSeconds(90);
        while (DateTime.UtcNow < deadline && !(Received().Any(n => n.InnerId == 202) && !QueueFile().Contains("\"InnerId\": 202")))
            await Task.Delay(500);
        Assert.Single(Received(), n => n.InnerId == 202);
        Assert.DoesNotContain("\"InnerId\": 202", QueueFile());
    }

    [Fact]
    public async Task A_failed_send_waits_without_holding_the_calling_thread()
    {
        // The settings row's TelegramAddress as the start seeds it: empty, so the post fails at
        // once.
        await app.UseDb(db => db.AppSettings.ExecuteUpdateAsync(s => s.SetProperty(x => x.TelegramAddress, "")));

        var sending = Telegram.SendNotification(Notification(303));
        // The task is still running right after the call, so the failure path waits asynchronously
        // instead of blocking the caller. It completes later with the notification queued.
        Assert.False(sending.IsCompleted);
        await sending;
        Assert.Contains("\"InnerId\": 303", QueueFile());
    }

    public void Dispose()
    {
        // _server stays null in tests that never start the server.
        _server?.Dispose();
    }
}
