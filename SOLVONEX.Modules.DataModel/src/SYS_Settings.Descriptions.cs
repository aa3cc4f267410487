/*
 * Setting row with a required name and a required type string.
 */
using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Systemeinstellungen</summary>
public partial class SYS_Settings
{

    public string SettingName { get; set; } = null!;


    public string SettingType { get; set; } = null!;
}
