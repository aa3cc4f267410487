/*
 * Bug comment row holding its SYS_BugCommentsID number.
 */
using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Verknüpfung von Bugs</summary>
public partial class SYS_BugComments
{
    public int SYS_BugCommentsID { get; set; }

    /// <summary>Bug</summary>





}
