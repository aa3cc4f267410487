namespace SOLVONEX.Modules.DataModel;

/// <summary>view</summary>
public partial class U_Tokens
{
    /// <summary>
    /// Read from the U_Tokens view, not written.
    /// </summary>

    public string KeyValue { get; set; } = null!;
}
