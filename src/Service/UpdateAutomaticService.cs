/*
 * A hosted background loop that reloads the settings once a day, downloads the build archive from
 * the sync server in ranged parts, checks it against the SHA-256 hash the server reports and, when
 * a new archive has been put in place, runs a PowerShell update script. StartAsync launches the
 * loop without awaiting it, and StopAsync and Dispose end it through the shared token source.
 * DownloadNewBuild reports a fresh archive through _isNewBuild, which the loop clears before it
 * runs the script. The loop ends for good when auto update is off or the host is not Windows.
 */
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using local_api.Data.Database;
using local_api.Models.Database;
using Serilog;

namespace local_api.Service;

public class UpdateAutomaticService : IHostedService, IDisposable
{
    /// <summary>
    /// Reloaded at the start of each cycle, so changes to the settings apply from the next daily
    /// run.
    /// </summary>
    private Settings _settings;
    private readonly HttpService _httpService;
    /// <summary>
    /// Created in StartAsync; cancelling it ends the daily delay or the wait for the script.
    /// </summary>
    private CancellationTokenSource _cts;
    /// <summary>
    /// Holds the running loop; nothing awaits it, so StopAsync returns without waiting for the loop
    /// to finish.
    /// </summary>
    private Task _backgroundTask;
    /// <summary>
    /// Set by DownloadNewBuild only after the verified archive is moved into place.
    /// </summary>
    private bool _isNewBuild = false;
    private readonly SemaphoreSlim _syncLock = new(1, 1);

    public UpdateAutomaticService(HttpService httpService)
    {
        _httpService = httpService;
    }

    /// <summary>
    /// Returns at once so host startup is not blocked while the loop runs in the background.
    /// </summary>
    public Task StartAsync(CancellationToken cancellationToken)
    {
        Log.Information("UpdateAutomaticService starting...");
        _cts = new CancellationTokenSource();
        _backgroundTask = StartUpdateProcess(_cts.Token);
        return Task.CompletedTask;
    }

    private async Task StartUpdateProcess(CancellationToken token)
    {
        while (!token.IsCancellationRequested)
        {
            try
            {
                // A null result throws and lands in the general catch, which waits a day and tries
                // again.
                _settings = await DbWork.GetSettings();
                ArgumentNullException.ThrowIfNull(_settings);

                // Breaking ends the loop entirely, so turning auto update on later has no effect
                // until the service starts again.
                if (!_settings.EnableAutoUpdate || !RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    break;
                }

                // Any server or hash failure throws here, so the script is not run and the general
                // catch takes over.
                await DownloadNewBuild(_settings);

                if (_isNewBuild)
                {
                    // Cleared before launching, so a failed script run is not repeated until
                    // another new build arrives.
                    _isNewBuild = false;

                    // The script is found under the process's current directory, not the
                    // application's base directory.
                    var scriptPath = Path.Combine(Directory.GetCurrentDirectory(), "Scripts", "update.ps1");

                    var psinfo = new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = "powershell.exe",
                        Arguments = $"-NoProfile -ExecutionPolicy Bypass -File \"{scriptPath}\"",
                        Verb = "runas",
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        UseShellExecute = false,
                        CreateNoWindow = true
                    };

                    using var proc = new System.Diagnostics.Process { StartInfo = psinfo };

                    proc.OutputDataReceived += (s, e) => { if (e.Data != null) Log.Information(e.Data); };
                    proc.ErrorDataReceived += (s, e) => { if (e.Data != null) Log.Error(e.Data); };

                    proc.Start();
                    // Asynchronous reading can begin only after Start, and each line then goes to
                    // the log handlers attached above.
                    proc.BeginOutputReadLine();
                    proc.BeginErrorReadLine();
                    // The wait uses the service token, so stopping the service ends the wait but
                    // does not end the script process.
                    await proc.WaitForExitAsync(token);
                }

                Log.Information("Next update in 1 day");
                // Task.Delay throws TaskCanceledException when the token is cancelled, which the
                // catch below turns into leaving the loop.
                await Task.Delay(TimeSpan.FromDays(1), token);
            }
            catch (TaskCanceledException) when (token.IsCancellationRequested)
            {
                Log.Information("Update cancelled.");
                break;
            }
            catch (Exception ex)
            {
                // A failed run is tried again at the next daily check.
                Log.Error(ex, "Error in update");
                await Task.Delay(TimeSpan.FromDays(1), token);
            }
        }
    }

    /// <summary>
    /// Only signals cancellation; the loop reacts at its next awaited delay or wait.
    /// </summary>
    public Task StopAsync(CancellationToken cancellationToken)
    {
        Log.Information("UpdateAutomaticService stopping...");
        _cts?.Cancel();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Cancel does nothing on a source that is already cancelled, so calling this after StopAsync
    /// does not throw.
    /// </summary>
    public void Dispose()
    {
        _cts?.Cancel();
        _cts?.Dispose();
    }

    /// <summary>
    /// Downloads the archive into a ".download" file in 1 MB ranges, resuming from that file's
    /// current length. It then checks the file's SHA-256 against the server hash, moves it in as
    /// Latest.zip and sets _isNewBuild. It returns early, leaving the flag false, when the existing
    /// archive already matches. It throws on a failed request, on exhausted retries or on a hash
    /// mismatch.
    /// </summary>
    private async Task DownloadNewBuild(Settings settings)
    {
        const string destinationFile = @"C:\Builds\Latest.zip";  // Финальный файл
        var fileInfo = new FileInfo(destinationFile);
        // Name for setting aside a stale archive, stamped with its last write time; for a missing
        // file FileInfo still yields a fixed placeholder time, so the name is built but used only
        // when the file exists.
        var oldDestinationFile = @"C:\Builds\Latest_" + fileInfo.LastWriteTime.ToString("dd_MM_yyyy_HH_mm_ss") + ".zip";
        var url = settings.SyncServerAddress + "/api/Update/GetNewBuild"; // Server endpoint
        var hashUrl = settings.SyncServerAddress + "/api/Update/GetNewBuildHash"; // Server endpoint to get file hash

        Log.Information("DownloadNewBuild: Запрос на загрузку нового билда с комплекса: {SettingsHostName}. Адрес загрузки: {SettingsSyncServerAddress}", settings.HostName, settings.SyncServerAddress);
        Directory.CreateDirectory(Path.GetDirectoryName(destinationFile)!);
        var tempFile = destinationFile + ".download";  // Временный файл для частичной загрузки
        // 1 * 1024 * 1024 = 1,048,576 bytes per range request.
        int partSizeBytes = 1 * (1024 * 1024); // 1MB parts
        // Attempts for each range before the whole download gives up.
        int maxRetries = 5;

        // A five-minute limit shared by every read given cts.Token: the hash body, both hash
        // computations and each part stream; the GetAsync calls do not receive it.
        using var cts = new CancellationTokenSource(TimeSpan.FromMinutes(5));

        // Получаем хэш файла от сервера
        Log.Information("DownloadNewBuild: Запрос контрольной суммы файла с сервера: {Url}", hashUrl);
        var hashResponse = await _httpService.GetAsync(hashUrl);
        // A null or failed response stops the run before any file is touched.
        if (hashResponse == null || !hashResponse.IsSuccessStatusCode)
            throw new Exception("Failed to get file hash from server");

        // Trimmed and lowercased to match the local hex strings built below.
        var serverHash = (await hashResponse.Content.ReadAsStringAsync(cts.Token)).Trim().ToLowerInvariant();


        // Делаем частичный запрос, чтобы узнать размер файла
        Log.Information("DownloadNewBuild: Получение размера файла и первого диапазона: {Url}", url);
        // Fetches bytes 0-1048575 mostly for their headers; the body is not used, and the loop
        // requests this range again.
        var headResponse = await _httpService.GetAsync($"{url}?range=0-{partSizeBytes - 1}");
        if (headResponse == null || !headResponse.IsSuccessStatusCode)
            throw new Exception("Failed to get initial file range");

        // A ranged answer gives the whole file's size in Content-Range; its Content-Length is the part's.
        var totalSize = headResponse.Content.Headers.ContentRange?.Length ??
                        headResponse.Content.Headers.ContentLength ?? throw new Exception("Unable to determine file size");

        // Проверка существования финального файла
        if (File.Exists(destinationFile))
        {
            await using var existingStream = new FileStream(destinationFile, FileMode.Open, FileAccess.Read);
            using var sha256 = SHA256.Create();
            // BitConverter gives text such as "AB-CD"; removing the dashes and lowercasing turns
            // that into "abcd", the form used for the server hash.
            var localHash =
                BitConverter.ToString(await sha256.ComputeHashAsync(existingStream, cts.Token)).Replace("-", "")
                    .ToLowerInvariant();
            // Closed before the File.Move below, which could not move the file while this handle
            // holds it open.
            existingStream.Close();

            Log.Information("DownloadNewBuild: Проверка чексуммы файла относительно сервера: локальная - {Local} серверная - {Global}", localHash, serverHash);
            if (localHash != serverHash)
            {
                Log.Warning("DownloadNewBuild:  {File}, чексумма не совпадает с серверной, новый путь - {new_file}", destinationFile, oldDestinationFile);
                // A mismatching archive is renamed with its time stamp instead of being
                // overwritten.
                File.Move(destinationFile, oldDestinationFile);
            }
            else
            {
                Log.Information("DownloadNewBuild: Локальный файл совпадает с серверной версией. Новая загрузка не требуется.");
                // Returning here leaves _isNewBuild false, so the loop does not run the script.
                return;
            }
        }

        // OpenOrCreate keeps the partial file from an earlier failed run, so downloading resumes
        // from its end.
        await using var fileStream = new FileStream(tempFile, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None);
        // Example: a 2,500,000-byte leftover resumes with the range starting at 2500000.
        var downloaded = fileStream.Length;

        Log.Information("DownloadNewBuild: Возобновление загрузки файла с позиции {Downloaded} байт", downloaded);
        // If the temp file already reaches totalSize, no range is requested and the file goes
        // straight to hashing.
        while (downloaded < totalSize)
        {
            var start = downloaded;
            // Example: totalSize 2,500,000 gives the ranges 0-1048575, 1048576-2097151 and
            // 2097152-2499999, the last one clipped to the final byte.
            var end = Math.Min(start + partSizeBytes - 1, totalSize - 1); // гарантируем, что end не выходит за пределы

            int attempt = 0;
            bool success = false;

            while (attempt < maxRetries && !success)
            {
                Log.Warning("DownloadNewBuild: Попытка {Attempt}/{MaxRetries} загрузки диапазона {Start}-{End}",
                    attempt + 1, maxRetries, start, end);
                try
                {
                    var partResponse = await _httpService.GetAsync($"{url}?range={start}-{end}");
                    if (partResponse == null || !partResponse.IsSuccessStatusCode)
                        throw new Exception("Download request failed");

                    await using var responseStream = await partResponse.Content.ReadAsStreamAsync(cts.Token);

                    // Seeking to start makes a retry overwrite the failed part instead of writing
                    // after it.
                    fileStream.Seek(start, SeekOrigin.Begin);

                    var buffer = new byte[81920]; // 80KB буфер
                    int bytesRead;
                    while ((bytesRead = await responseStream.ReadAsync(buffer, 0, buffer.Length, cts.Token)) > 0)
                    {
                        await fileStream.WriteAsync(buffer.AsMemory(0, bytesRead), cts.Token);
                        // Counts bytes actually written, so if the server sends fewer bytes than
                        // asked the next range starts where the data stopped.
                        downloaded += bytesRead;
                        // Integer percentage, for example 1048576 * 100 / 2500000 = 41.
                        Log.Information("DownloadNewBuild: Progress: {Downloaded}/{TotalSize} bytes ({Percent}%)",
                            downloaded, totalSize, downloaded * 100 / totalSize);
                    }

                    success = true;
                }
                catch
                {
                    Log.Error("DownloadNewBuild: Ошибка при загрузке диапазона {Start}-{End} на попытке {Attempt}/{MaxRetries}", start, end, attempt + 1, maxRetries);
                    // Resetting the counter to start makes the retry fetch the whole range again.
                    downloaded = start;
                    // The fifth failure rethrows and ends the download, leaving the partial file
                    // for the next run to resume.
                    if (++attempt == maxRetries) throw;
                }
            }
        }
        // Closed so the file can be opened again for hashing and then moved.
        fileStream.Close();

        // Проверяем целостность
        {
            using var sha256 = SHA256.Create();
            await using var verifyStream = new FileStream(tempFile, FileMode.Open, FileAccess.Read);
            var downloadedHash = BitConverter.ToString(await sha256.ComputeHashAsync(verifyStream, cts.Token))
                .Replace("-", "").ToLowerInvariant();
            if (downloadedHash != serverHash)
            {
                Log.Error("DownloadNewBuild: Ошибка проверки контрольной суммы. Локальная: {Local}, Серверная: {Server}",
                    downloadedHash, serverHash);
                // The next run starts the download afresh instead of resuming this file.
                verifyStream.Close();
                File.Delete(tempFile);
                throw new Exception("File checksum mismatch");
            }
        }

        // Если всё хорошо — создаём бэкап текущего файла, если он есть
        if (File.Exists(destinationFile))
        {
            // The backup name comes from the current day alone, in dd-MM-yyyy form.
            var backupFileName = DateTime.Now.ToString("dd-MM-yyyy");
            var backupDestinationFile = Path.Combine("C:\\Builds", $"{backupFileName}.zip");

            Log.Information("DownloadNewBuild: Создание бекапа билда в {backupFile}",
                backupDestinationFile);
            File.Move(destinationFile, backupDestinationFile);
        }

        // Если всё хорошо — перемещаем в финальный файл
        Log.Information("DownloadNewBuild: Перемещение временного файла {TempFile} в {DestinationFile}",
            tempFile, destinationFile);
        // Latest.zip is replaced only by a file whose hash matched the server's.
        File.Move(tempFile, destinationFile);

        // StartUpdateProcess reads and clears this flag, then runs the update script.
        _isNewBuild = true;
    }
}
