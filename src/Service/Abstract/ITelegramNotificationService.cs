/*
 * Telegram channel contract: the shared event notification plus asynchronous video sending.
 */
using local_api.Models.Database;
using local_api.Models.Dto;

namespace local_api.Service.Abstract;

public interface ITelegramNotificationService : INotificationChannel
{
    Task SendVideo(VideoEventDto videoDto);
}
