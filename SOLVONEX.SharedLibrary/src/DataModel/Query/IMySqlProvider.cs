using SOLVONEX.Modules.DataModel;

namespace SOLVONEX.SharedLibrary.DataModel.Query;

/// <summary>
/// Abfragen, die das Datenrepository neben seinen Lookup-Wörterbüchern direkt auf der Datenbank ausführt.
/// </summary>
public interface IMySqlProvider
{
    /// <summary>
    /// Fragt die Nachrichten ab, die der Benutzer gesendet oder erhalten hat, mit allen Empfängern.
    /// </summary>
    /// <param name="userId">Der Benutzer.</param>
    /// <param name="isArchived">Ob die archivierten (nicht mehr aktiven) statt der aktiven Nachrichten gelesen werden.</param>
    List<MES_Messages> GetUserMessages(int userId, bool isArchived);
}
