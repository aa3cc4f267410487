/*
 * Adds to the rows of the BugView view the date of a state change and who made it.
 */
using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>view</summary>
public partial class BugView
{

    public DateTime? StateDate { get; set; }

    public string? StateChangedBy { get; set; }
}
