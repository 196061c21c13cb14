using local_api.loopCycle;
using Microsoft.AspNetCore.SignalR;

namespace client_api.Hubs;

/// <summary>
/// The kiosk screen's hub; the server sends StartLoop and EndLoop to its clients through SendLoops.
/// </summary>
public class SignalRHub : Hub<ILoopCycle>
{
}
