/*
 * Version entry with short major and minor numbers and a required change log text.
 */
using System;
using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Versionsverwaltung</summary>
public partial class SYS_VersionLog
{

    public short MajorVersion { get; set; }

    public short MinorVersion { get; set; }



    public string ChangeLog { get; set; } = null!;

}
