/*
 * Keeps alert, confirmation and video messages for a remote Telegram endpoint from being lost when
 * a send fails. SendNotification and SendVideo post at once. On a failed or null response, or an
 * exception, they push the item onto its in-memory queue, which is then written to a JSON file in
 * the user's profile. The constructor reloads that file and starts a background loop that retries
 * every queue every ten seconds, saving after each item so the file follows the queues. All saves
 * share one lock, and the endpoint address comes from settings read from the database.
 */
using local_api.Service.Abstract;
using Microsoft.Extensions.Logging;
using local_api.Models.Dto;
using System.Collections.Concurrent;
using System.Text.Json;
using local_api.Data.Database;

namespace local_api.Service
{
    public class TelegramNotificationService : ITelegramNotificationService, INotificationChannel
    {
        private readonly ConcurrentQueue<AlcoEventDto> _notificationQueue = new();
        private readonly ConcurrentQueue<AlcoEventAcceptDto> _confirmationQueue = new();
        private readonly ConcurrentQueue<VideoEventDto> _videoQueue = new();
        private readonly HttpService _httpService;
        private bool _isInternetAvailable;
        private readonly ILogger<TelegramNotificationService> _logger;
        private readonly object _saveLock = new();
        private static readonly string QueueFilePath =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "records", "queue.json");

        /// <summary>
        /// Static, so it is read once when the type is first used and shared by every instance;
        /// SendNotification refreshes it, and SendVideo and the retry loop use whatever value was
        /// read last.
        /// </summary>
        private static Models.Database.Settings _settings = DbWork.ReadSettings();
        public TelegramNotificationService(HttpService httpService, ILogger<TelegramNotificationService> logger)
        {
            _httpService = httpService;
            _logger = logger;

            // Loading runs before the retry loop starts, so items restored from the file are
            // already queued for its first pass, and this instance cannot save over the file
            // before it is read.
            LoadQueues();

            // Fire-and-forget: the task is discarded and its loop never returns, so retries keep
            // running in the background for as long as the process lives.
            _ = Task.Run(CheckInternetAvailability);
        }

        public async Task SendNotification(AlcoEventDto eventDto)
        {
            // Re-read on each call so a changed TelegramAddress takes effect here; because the
            // field is static, the new value is also what later video sends and retries use.
            _settings = DbWork.ReadSettings();
            try
            {
                var response = await _httpService.PostAsync(_settings.TelegramAddress + "/api/Alco/ProceedNotification", eventDto);
                // A null response is treated like an error status; either way the item is queued,
                // and this call returns only after the ten-second pause in EnqueueAndSave.
                if (response == null || !response.IsSuccessStatusCode)
                {
                    await EnqueueAndSave(_notificationQueue, eventDto);
                }
            }
            catch
            {
                await EnqueueAndSave(_notificationQueue, eventDto);
            }
        }

        public async Task SendVideo(VideoEventDto videoDto)
        {
            try
            {
                // The video's FilePath is passed to the post alongside the DTO; unlike
                // SendNotification, this does not re-read the settings first.
                var response = await _httpService.PostAsync(_settings.TelegramAddress + "/api/Alco/SendVideo", videoDto, videoDto.FilePath);
                if (response == null || !response.IsSuccessStatusCode)
                {
                    await EnqueueAndSave(_videoQueue, videoDto);
                }
            }
            catch
            {
                await EnqueueAndSave(_videoQueue, videoDto);
            }
        }

        private async Task CheckInternetAvailability()
        {
            // Runs forever: an exception from a pass is logged without its details and the loop
            // goes on, so a failing pass does not end later retries.
            while (true)
            {
                try
                {
                    await ProcessPendingMessages();
                }
                catch (Exception)
                {
                    _logger.LogError("Error in CheckInternetAvailability for Telegram Sending");
                }
                // Ten seconds between passes, on top of the ten seconds each failed item adds, so
                // a pass with three failures takes at least 30 seconds before this wait even
                // begins.
                await Task.Delay(10000);
            }
        }

        private async Task ProcessPendingMessages()
        {
            // Each queue is drained only of the items it held when its turn came: an item that
            // fails is put back at the tail and waits for the next pass; each failure also pauses
            // 10 seconds inside EnqueueAndSave.
            var pending = _notificationQueue.Count;
            while (pending-- > 0 && _notificationQueue.TryDequeue(out var notification))
            {
                try
                {
                    var response = await _httpService.PostAsync($"{_settings.TelegramAddress}/api/Alco/ProceedNotification", notification);
                    if (response == null || !response.IsSuccessStatusCode)
                    {
                        _logger.LogWarning("Не удалось отправить уведомление, возвращаем в очередь.");
                        await EnqueueAndSave(_notificationQueue, notification);
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError("Ошибка при отправке уведомления: " + ex.Message);
                    await EnqueueAndSave(_notificationQueue, notification);
                }
                finally
                {
                    // Runs after every item, success or not, so a delivered item's removal reaches
                    // the file; after a failure the file is written twice, once in EnqueueAndSave
                    // and once here.
                    SaveQueues();
                }
            }
            // Videos go second and confirmations last, so every pass works through the queues in
            // this fixed order after notifications.
            pending = _videoQueue.Count;
            while (pending-- > 0 && _videoQueue.TryDequeue(out var video))
            {
                try
                {
                    var response = await _httpService.PostAsync(_settings.TelegramAddress + "/api/Alco/SendVideo", video, video.FilePath);
                    if (response == null || !response.IsSuccessStatusCode)
                    {
                        // When the send fails and the video file is gone, the item is not queued
                        // again and is dropped; the break also ends this pass over videos, leaving
                        // the rest for the next pass, and the finally block still saves the
                        // shortened queue.
                        if (!File.Exists(video.FilePath))
                        {
                            break;
                        }
                        _logger.LogWarning("Не удалось отправить видео, возвращаем в очередь.");
                        await EnqueueAndSave(_videoQueue, video);
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError("Ошибка при отправке видео: " + ex.Message);
                    // Unlike a failed response, an exception re-queues the video without checking
                    // whether its file still exists.
                    await EnqueueAndSave(_videoQueue, video);
                }
                finally
                {
                    SaveQueues();
                }
                
            }
            pending = _confirmationQueue.Count;
            while (pending-- > 0 && _confirmationQueue.TryDequeue(out var confirmation))
            {
                try
                {
                    var response = await _httpService.PostAsync($"{_settings.TelegramAddress}/api/Alco/ProceedNotificationAccept", confirmation);
                    if (response == null || !response.IsSuccessStatusCode)
                    {
                        _logger.LogWarning("Не удалось подтвердить уведомление, возвращаем в очередь.");
                        await EnqueueAndSave(_confirmationQueue, confirmation);
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError("Ошибка при подтверждении уведомления: " + ex.Message);
                    await EnqueueAndSave(_confirmationQueue, confirmation);
                }
                finally
                {
                    SaveQueues();
                }
            }
        }
        /// <summary>
        /// Adds the item, persists all queues, then waits 10 seconds without holding a thread; this
        /// delay runs on every failed send, including direct calls to SendNotification and
        /// SendVideo.
        /// </summary>
        private async Task EnqueueAndSave<T>(ConcurrentQueue<T> queue, T item)
        {
            // The item is enqueued before the save so the file written next already contains it.
            queue.Enqueue(item);
            SaveQueues();
            await Task.Delay(10000);
        }
        private void SaveQueues()
        {
            // One save at a time, as the request threads and the retry loop both save.
            lock (_saveLock)
            {
                try
                {
                    // ToList takes a snapshot of each concurrent queue in its current order; the
                    // property names match QueueData so LoadQueues can read the file back.
                    var data = new
                    {
                        Notifications = _notificationQueue.ToList(),
                        Confirmations = _confirmationQueue.ToList(),
                        Videos = _videoQueue.ToList()
                    };

                    string json = JsonSerializer.Serialize(data, new JsonSerializerOptions { WriteIndented = true });
                    // Overwrites the whole file with the snapshot; an I/O failure here, such as a
                    // missing folder, is caught below and logged, and the items then exist only in
                    // memory.
                    File.WriteAllText(QueueFilePath, json);

                    _logger.LogInformation("Очереди успешно сохранены.");
                }
                catch (Exception ex)
                {
                    _logger.LogError("Ошибка при сохранении очередей: {Message}", ex.Message);
                }
            }
        }

        private void LoadQueues()
        {
            if (File.Exists(QueueFilePath))
            {
                try
                {
                    string json = File.ReadAllText(QueueFilePath);
                    // Malformed JSON throws here, before any item is enqueued, so the queues stay
                    // empty; a literal null gives a null data and every branch below is skipped.
                    var data = JsonSerializer.Deserialize<QueueData>(json);

                    if (data?.Notifications != null)
                    {
                        foreach (var item in data.Notifications)
                            _notificationQueue.Enqueue(item);
                    }

                    if (data?.Confirmations != null)
                    {
                        foreach (var item in data.Confirmations)
                            _confirmationQueue.Enqueue(item);
                    }

                    var invalidVideos = new List<string>();

                    if (data?.Videos != null)
                    {
                        foreach (var item in data.Videos)
                        {
                            // Videos whose file no longer exists, including a null path, are left
                            // out of the queue and collected for removal from the file.
                            if (File.Exists(item.FilePath))
                            {
                                _videoQueue.Enqueue(item);
                            }
                            else
                            {
                                invalidVideos.Add(item.FilePath);
                            }
                        }
                    }

                    if (invalidVideos.Any())
                    {
                        foreach (var invalidPath in invalidVideos)
                        {
                            // RemoveAll drops every entry with that path, so duplicates of one
                            // missing file all go in a single call.
                            data?.Videos?.RemoveAll(v => v.FilePath == invalidPath);
                        }

                        // Rewritten only when something was removed, in the same shape SaveQueues
                        // writes, so the next load does not meet these entries again.
                        File.WriteAllText(QueueFilePath, JsonSerializer.Serialize(data, new JsonSerializerOptions { WriteIndented = true }));
                    }

                    _logger.LogInformation("Очереди успешно загружены из файла.");
                }
                catch (Exception ex)
                {
                    _logger.LogError("Ошибка при загрузке очередей: {Message}", ex.Message);
                }
            }
        }

        /// <summary>
        /// Shape used to read the file; its property names must stay equal to those of the
        /// anonymous object in SaveQueues, as default System.Text.Json name matching is
        /// case-sensitive.
        /// </summary>
        private class QueueData
        {
            public List<AlcoEventDto>? Notifications { get; set; }
            public List<AlcoEventAcceptDto>? Confirmations { get; set; }
            public List<VideoEventDto>? Videos { get; set; }
        }

    }

}
