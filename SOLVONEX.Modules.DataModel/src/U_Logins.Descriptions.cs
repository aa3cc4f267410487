using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Anmeldungsstempel am System des Users für das Web</summary>
public partial class U_Logins
{
    /// <summary>
    /// Login stamp per user and key.
    /// </summary>

    /// <summary>Keytyp der Anmeldung</summary>
    public short KeyType { get; set; }

    public string Computername { get; set; } = null!;

    public string Username { get; set; } = null!;

    /// <summary>Anmeldungskey</summary>
    public string KeyValue { get; set; } = null!;

    /// <summary>gültig</summary>
    public bool IsActive { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>

    /// <summary>
    /// Optional bytes. Null when not recorded.
    /// </summary>
    public byte[]? Indentity { get; set; }

    /// <summary>
    /// Deleting the user fails while tracked logins exist.
    /// </summary>
}
