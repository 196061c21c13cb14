/*
 * Plain user record with no logic; the imports cover its DateTime and List properties.
 */
using System;
using System.Collections.Generic;

namespace local_api.Models.Database;

public class User
{
    public string Id { get; set; }

    public string Name { get; set; }

    public string Sex { get; set; }

    public string UrlFoto { get; set; }

    public string IdTerminal { get; set; }

    public bool Synchronized { get; set; }

    public string PersonNumber { get; set; }

    public string Role { get; set; }

    public UserStatus Status { get; set; }

    public DateTime? ChangeTime { get; set; }

    public DateTime? LastPassTime { get; set; }

    /// <summary>
    /// Unlike the other string properties, these three start as empty strings instead of null.
    /// </summary>
    public string ExtraProperty1 { get; set; } = string.Empty;
    public string ExtraProperty2 { get; set; } = string.Empty;
    public string ExtraProperty3 { get; set; } = string.Empty;
    
    /// <summary>
    /// This list is not initialized, so it stays null until something assigns one.
    /// </summary>
    public List<HistoryEvent> HistoryEvents { get; set; }
}
