/*
 * Builds the start and end messages of a test loop from recognition data, an alcohol reading and
 * the Settings flags, and broadcasts each one to every connected SignalR client through the hub's
 * typed ILoopCycle interface, so callers pass the hub context in rather than holding a hub.
 */
using Microsoft.AspNetCore.SignalR;
using client_api.Hubs;
using local_api.loopCycle;
using local_api.Models.Alcotester;
using local_api.Models.Database;
using local_api.Models.Tablet;

namespace local_api.Data
{
    public class SendLoops
    {
        public static async Task SendStartAsync(IHubContext<SignalRHub, ILoopCycle> signal, Settings settings, string? picUrl, string userId, string? userName, double? temperature)
        {
            // Only an exactly empty userId marks the face as unrecognized; any other string,
            // including whitespace, counts as recognized.
            var userRecognize = userId != string.Empty;
            // With temperature disabled the reading is forced to 0, and a null reading is also
            // sent as 0.
            temperature = (settings.EnableTemperature) ? temperature : 0;
            var faceModel = new FaceModel
            {
                Recognized = userRecognize,
                Name = userName,
                Image = picUrl,
                Temperature = temperature ?? 0,
            };
            await signal.Clients.All.StartLoop(faceModel);
        }
        public static async Task SendEndAsync(IHubContext<SignalRHub, ILoopCycle> signal, Settings settings, double? resultValid)
        {
            bool success = false;
            bool accessAllow = false;
            double value = 0;
            if (settings.EnableAlcohol)
            {
                // With alcohol enabled and no reading, Success stays false. Otherwise a reading of
                // 0 or below allows access: 0.0 gives AccessAllow true, while 0.1 gives false with
                // Value 0.1.
                if (resultValid.HasValue)
                {
                    success = true;
                    accessAllow = resultValid <= 0;
                    value = (double)resultValid;
                }
            }
            else
            {
                success = true;
                accessAllow = true;
            }
            var resultTest = new AnalyzeResultModel()
            {
                Success = success,
                Cleaning = false,
                AccessAllow = accessAllow,
                Value = value
            };
            await signal.Clients.All.EndLoop(resultTest);
        }
    }
}
