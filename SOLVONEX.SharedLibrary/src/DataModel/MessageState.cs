namespace SOLVONEX.SharedLibrary.DataModel;

/// <summary>
/// Die Zustände eines Nachrichtenempfängers (TY_MES_MessageStates). Ungelesen und gelesen liegen
/// unter gelöscht, der Posteingang filtert danach.
/// </summary>
public enum MessageState : short
{
    Uncommitted = 1,
    Read = 2,
    Deleted = 5
}
