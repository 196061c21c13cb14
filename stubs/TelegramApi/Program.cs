// Stand-in for the Telegram notification server, which is outside code and can't be had here.
// It takes the three posts that TelegramNotificationService makes, answers 200, and records what
// it got: on the console, and in the folder of the setting ReceivedFolder (default "received"):
// notifications.jsonl and accepts.jsonl, a JSON line a post; videos/, each file under its own
// name with its DTO beside it as <name>.json.
using System.Text.Encodings.Web;
using System.Text.Json;

var app = WebApplication.CreateBuilder(args).Build();
var readable = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

// One line of JSON, with its letters as they are.
string Readable(string json) => JsonSerializer.Serialize(JsonSerializer.Deserialize<JsonElement>(json), readable);

string Folder(string name = "") =>
    Directory.CreateDirectory(Path.Combine(app.Configuration["ReceivedFolder"] ?? "received", name)).FullName;

async Task<IResult> Record(HttpRequest request, string file)
{
    var json = Readable(await new StreamReader(request.Body).ReadToEndAsync());
    app.Logger.LogInformation("{Path}: {Json}", request.Path, json);
    await File.AppendAllTextAsync(Path.Combine(Folder(), file), json + "\n");
    return Results.Ok();
}

app.MapPost("/api/Alco/ProceedNotification", (HttpRequest request) => Record(request, "notifications.jsonl"));
app.MapPost("/api/Alco/ProceedNotificationAccept", (HttpRequest request) => Record(request, "accepts.jsonl"));
app.MapPost("/api/Alco/SendVideo", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    var file = form.Files["file"]!;
    var json = Readable(form["body"].ToString());
    var path = Path.Combine(Folder("videos"), Path.GetFileName(file.FileName));
    app.Logger.LogInformation("{Path}: {Json}, file {File} ({Length} bytes)", request.Path, json, path, file.Length);
    await File.WriteAllTextAsync(path + ".json", json);
    await using (var saved = File.Create(path))
    {
        await file.CopyToAsync(saved);
    }
    return Results.Ok();
});

app.Run();

public partial class Program;
