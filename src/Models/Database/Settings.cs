/*
 * One settings record for the complex: device addresses, which checks and notification channels
 * are on, SMTP and sync parameters, OpenTurniketFor rules, identity and network data.
 * UpdateAutomaticService reloads it on each daily cycle and reads EnableAutoUpdate,
 * SyncServerAddress and HostName from it.
 */
namespace local_api.Models.Database;

public class Settings
{
    public int Id { get; set; }

    public string? TelegramAddress { get; set; } = string.Empty;
    public string AlcotesterAddress { get; set; }
    public string TabletAddress { get; set; }
    public bool EnableTemperature { get; set; }
    public bool EnableAlcohol { get; set; }
    public int TimeOut { get; set; }
    public bool EnableTelegram { get; set; }
    public bool EnableSmtp { get; set; }

    public string SmtpServerAddress { get; set; } = string.Empty;
    public int SmtpServerPort { get; set; }

    public string SmtpServerSendTo { get; set; } = string.Empty;
    public string SmtpServerUser { get; set; } = string.Empty;
    public string SmtpServerPass { get; set; } = string.Empty;

    public bool EnableSync { get; set; }

    public bool EnableUsersSync { get; set; }
    public bool AllowNewRole { get; set; }
    public int SyncInterval { get; set; }
    /// <summary>
    /// Both sync times are nullable, so null stands for a sync step that has no recorded time.
    /// </summary>
    public DateTime? SyncGetTime { get; set; }
    public DateTime? SyncSendTime { get; set; }
    public bool SyncNoneCompleted { get; set; }

    /// <summary>
    /// UpdateAutomaticService appends "/api/Update/..." straight onto this value, so a trailing
    /// slash would give a double slash in the request path.
    /// </summary>
    public string SyncServerAddress { get; set; } = string.Empty;

    public string AliasName { get; set; } = string.Empty;
    public string DatePoverka { get; set; } = string.Empty;
    public string AlcotesterNumber { get; set; } = string.Empty;
    public int UserTimeout { get; set; }
    public string HostName { get; set; }
    public bool EnableTurniket { get; set; }
    public int AlcoMaxValueToOpenTurniket { get; set; }
    /// <summary>
    /// The four OpenTurniketFor lists start as empty arrays rather than null.
    /// </summary>
    public string[] OpenTurniketForExtraProperty1 { get; set; } = [];
    public string[] OpenTurniketForExtraProperty2 { get; set; } = [];
    public string[] OpenTurniketForExtraProperty3 { get; set; } = [];
    public string[] OpenTurniketForRoles { get; set; } = [];
    public string Version { get; set; } = string.Empty;

    public string ComputerLocalIp { get; set; } = string.Empty;

    public string RouterExternalIp { get; set; } = string.Empty;
    public bool NewSyncEnabled { get; set; }
    /// <summary>
    /// Read by UpdateAutomaticService on each cycle; when false, its loop stops for good.
    /// </summary>
    public bool EnableAutoUpdate { get; set; }
    public DateTimeOffset? ChangeTimeUtc { get; set; }
}
