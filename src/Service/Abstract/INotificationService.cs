using local_api.Models.Database;
using local_api.Models.Dto;

namespace local_api.Service.Abstract;

/// <summary>
/// Not an INotificationChannel: it takes the raw test result, role, user, settings and history
/// event instead of an AlcoEventDto.
/// </summary>
public interface INotificationService
{
    /// <summary>
    /// Отправление сообщения о тестировании
    /// </summary>
    /// <param name="result">Результат тестирования</param>
    /// <param name="role">Роль тестируемого</param>
    /// <param name="user">Тестириуемый</param>
    /// <param name="settings">Конфигурация</param>
    /// <param name="historyEvent">История тестирования</param>
    Task SendNotification(double result, string role, User user, Settings settings, HistoryEvent historyEvent);
}
