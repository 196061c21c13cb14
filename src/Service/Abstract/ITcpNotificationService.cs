/*
 * TCP channel contract that sends file bytes to a caller-given client, plus HistoryEventTcp
 * records.
 */
using local_api.Models.Database;
using System.Net.Sockets;

namespace local_api.Service.Abstract;

public interface ITcpNotificationService : INotificationChannel
{
    Task SendFileBytesAsync(TcpClient client, string fileName, byte[] fileBytes);
    Task SendHistoryEventTcp(HistoryEventTcp historyEventTcp);
}
