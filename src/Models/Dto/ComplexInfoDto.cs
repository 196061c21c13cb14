/*
 * A snapshot of one complex for exchange: host name, version, device and network addresses,
 * notification and sync options, and the user count. Most fields share names with members of
 * Settings. The last two fields count the videos and events not yet synchronized, so one snapshot
 * also shows how far sync lags behind.
 */
using local_api.Models.Database;

namespace local_api.Models.Dto;

public class ComplexInfoDto
{
    public string HostName { get; set; }
    public string Version { get; set; }
    public int UsersCount { get; set; }
    public int TimeOut { get; set; }
    public bool LocalNotificationsEnabled { get; set; }
    public string TabletAddress { get; set; }
    public string AlcotesterAddress { get; set; }
    public string ComputerLocalIp { get; set; }
    public string RouterExternalIp { get; set; }
    /// <summary>
    /// Nullable, so null means no change time is known for this snapshot.
    /// </summary>
    public DateTimeOffset? ChangeTimeUtc { get; set; }
    
    public string AliasName { get; set; } = string.Empty;
    public bool EnableTelegram { get; set; }
    public string SyncServerAddress { get; set; } = string.Empty;
    public string TelegramAddress { get; set; } = string.Empty;
    public string DatePoverka { get; set; } = string.Empty;
    public string AlcotesterNumber { get; set; } = string.Empty;
    public bool NewSyncEnabled { get; set; }

    public int NotSyncedVideosCount { get; set; }
    public int NotSyncedEventsCount { get; set; }
}
