/*
 * Four plain settings classes hold mutable properties with no logic. A new instance starts with
 * every flag false, every number zero and every string empty rather than null.
 */
namespace local_api.Configuration;

public class AppSettingsOptions
{
    public bool EnableSync { get; set; }
    public bool EnableLogs { get; set; }
    public bool DefaultData { get; set; }
    public bool DevelopMode { get; set; }
    public int OnlineInterval { get; set; }
    public int RequestTimeout { get; set; }
    public string LogsFolder { get; set; } = string.Empty;
    public string ApplicationUrl { get; set; } = string.Empty;
    public bool SyncAllUsers { get; set; }
    public bool SyncAllHistory { get; set; }
    public bool EnableVideoRecording { get; set; }
    public bool ShouldSyncNonCompletedTests { get; set; }

    public bool TurniketEnabled { get; set; }
}

public class TelegramNotificationApiOptions
{
    public string Address { get; set; } = string.Empty;
}

public class DevicesOptions
{
    public bool EnableTerminal { get; set; }
}

public class ConfirmationTimeoutOptions
{
    /// <summary>
    /// Zero unless set, and no range is enforced here.
    /// </summary>
    public int Timeout { get; set; }
}
