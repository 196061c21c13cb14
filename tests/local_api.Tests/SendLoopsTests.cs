/*
 * Connects a SignalR client to the running app's /hub and records every StartLoop and EndLoop
 * message it receives, then calls SendLoops.SendStartAsync and SendEndAsync through the app's
 * IHubContext so each test can read back what arrived. xUnit builds a new instance per test, so
 * each test gets its own connection and empty channels. InitializeAsync finishes starting the
 * connection before any test sends. Start and End each send once and then await exactly one
 * message, so a message that never reaches the client fails the test instead of hanging it.
 */
using System.Threading.Channels;
using client_api.Hubs;
using local_api.Data;
using local_api.loopCycle;
using local_api.Models.Alcotester;
using local_api.Models.Database;
using local_api.Models.Tablet;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;

namespace local_api.Tests;

/// <summary>
/// A screen connected to the program's /hub gets what SendLoops sends through the program's own
/// hub context.
/// </summary>
[Collection("app")]
public class SendLoopsTests(AppFixture app) : IAsyncLifetime
{
    /// <summary>
    /// Unbounded, so TryWrite in the client handlers never blocks the connection's callback;
    /// messages queue in arrival order and each read takes the oldest.
    /// </summary>
    private readonly Channel<FaceModel> _starts = Channel.CreateUnbounded<FaceModel>();
    private readonly Channel<AnalyzeResultModel> _ends = Channel.CreateUnbounded<AnalyzeResultModel>();
    private HubConnection _screen = null!;

    /// <summary>
    /// Resolved from the app's own container, so sends go through the same hub context the program
    /// uses and reach every connected client, _screen included.
    /// </summary>
    private IHubContext<SignalRHub, ILoopCycle> Hub =>
        app.Factory.Services.GetRequiredService<IHubContext<SignalRHub, ILoopCycle>>();

    public async Task InitializeAsync()
    {
        _screen = new HubConnectionBuilder().WithUrl(new Uri(app.BaseAddress, "hub")).Build();
        // nameof ties each handler to the client method name the hub context invokes through
        // ILoopCycle.
        _screen.On<FaceModel>(nameof(ILoopCycle.StartLoop), face => _starts.Writer.TryWrite(face));
        _screen.On<AnalyzeResultModel>(nameof(ILoopCycle.EndLoop), result => _ends.Writer.TryWrite(result));
        await _screen.StartAsync();
    }

    public async Task DisposeAsync()
    {
        await _screen.DisposeAsync();
    }

    private async Task<FaceModel> Start(Settings settings, string userId, double? temperature)
    {
        await SendLoops.SendStartAsync(Hub, settings, "http://127.0.0.1/pic.jpg", userId, "Иванов И.И.", temperature);
        // WaitAsync throws TimeoutException after ten seconds if no StartLoop message has arrived.
        return await _starts.Reader.ReadAsync().AsTask().WaitAsync(TimeSpan.FromSeconds(10));
    }

    private async Task<AnalyzeResultModel> End(Settings settings, double? value)
    {
        await SendLoops.SendEndAsync(Hub, settings, value);
        return await _ends.Reader.ReadAsync().AsTask().WaitAsync(TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task A_test_cycle_reaches_the_screen()
    {
        var face = await Start(new Settings { EnableTemperature = true }, "user-1", 36.6);
        Assert.True(face.Recognized);
        Assert.Equal("Иванов И.И.", face.Name);
        Assert.Equal("http://127.0.0.1/pic.jpg", face.Image);
        Assert.Equal(36.6, face.Temperature);

        // With alcohol measurement off and no value, the end message still reports success with
        // access allowed.
        var result = await End(new Settings { EnableAlcohol = false }, null);
        Assert.True(result.Success);
        Assert.True(result.AccessAllow);
        Assert.False(result.Cleaning);
    }

    [Fact]
    public async Task StartLoop_marks_an_unknown_face_and_sends_no_temperature_when_it_is_off_or_not_measured()
    {
        // An empty userId makes the face unrecognized, and with temperature off the 36.6 passed in
        // arrives as 0.
        var face = await Start(new Settings { EnableTemperature = false }, string.Empty, 36.6);
        Assert.False(face.Recognized);
        Assert.Equal(0, face.Temperature);

        // Temperature on but no measurement (null) also arrives as 0.
        var unmeasured = await Start(new Settings { EnableTemperature = true }, "user-1", null);
        Assert.Equal(0, unmeasured.Temperature);
    }

    [Fact]
    public async Task EndLoop_lets_only_a_zero_value_pass_when_alcohol_is_measured()
    {
        var settings = new Settings { EnableAlcohol = true };

        // With alcohol on, only 0 passes. 0.25 is still a successful measurement but access is
        // refused, and a null reading counts as a failed one.
        var clean = await End(settings, 0);
        Assert.True(clean.Success);
        Assert.True(clean.AccessAllow);
        Assert.Equal(0, clean.Value);

        var positive = await End(settings, 0.25);
        Assert.True(positive.Success);
        Assert.False(positive.AccessAllow);
        Assert.Equal(0.25, positive.Value);

        var missing = await End(settings, null);
        Assert.False(missing.Success);
        Assert.False(missing.AccessAllow);
    }
}
