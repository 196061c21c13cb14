/*
 * Shared contract for channels that asynchronously deliver an AlcoEventDto notification.
 */
using local_api.Models.Dto;

namespace local_api.Service.Abstract;

public interface INotificationChannel
{
    Task SendNotification(AlcoEventDto eventDto);
}
