namespace SOLVONEX.Modules.DataModel;

/// <summary>view</summary>
public partial class U_Tokens
{
    /// <summary>
    /// Read from the U_Tokens view, not written.
    /// </summary>
    public int U_UserID { get; set; }

    public string KeyValue { get; set; } = null!;
}
