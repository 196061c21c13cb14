namespace local_api.Service;

/// <summary>
/// One HttpClient for the program. Each call returns null where no answer could be had: the
/// server is unreachable, the request timed out, or the file to send is missing.
/// </summary>
public class HttpService
{
    private readonly HttpClient _httpClient = new();

    public Task<HttpResponseMessage?> GetAsync(string url)
    {
        return SendAsync(() => _httpClient.GetAsync(url));
    }

    public Task<HttpResponseMessage?> PostAsync(string url, object body)
    {
        return SendAsync(() => _httpClient.PostAsJsonAsync(url, body));
    }

    /// <summary>
    /// Posts multipart form data: the body as JSON in the part "body", the file in the part "file".
    /// </summary>
    public Task<HttpResponseMessage?> PostAsync(string url, object body, string filePath)
    {
        return SendAsync(async () =>
        {
            await using var file = File.OpenRead(filePath);
            using var content = new MultipartFormDataContent
            {
                { JsonContent.Create(body), "body" },
                { new StreamContent(file), "file", Path.GetFileName(filePath) }
            };
            return await _httpClient.PostAsync(url, content);
        });
    }

    private static async Task<HttpResponseMessage?> SendAsync(Func<Task<HttpResponseMessage>> send)
    {
        try
        {
            return await send();
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or IOException)
        {
            return null;
        }
    }
}
