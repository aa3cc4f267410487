using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.DataModel.Query;
using SOLVONEX.SharedLibrary.Services;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataLayer.QueryRepositories;

/// <summary>
/// Queries on the repository's context; the context is locked as DataService.SaveChanges does.
/// </summary>
public class MySqlProvider(IDataRepository repository) : IMySqlProvider
{
    /// <summary>
    /// A message counts for the user by the user's own entry: the message itself when sent by the
    /// user, the user's recipient row when received; archived means that entry is no longer active.
    /// The messages stay tracked, because the messages view changes and saves them.
    /// </summary>
    public List<MES_Messages> GetUserMessages(int userId, bool isArchived)
    {
        var context = repository.Context;
        lock (context)
            return context.MES_Messages.Include(x => x.MES_RecipientsMES_Message)
                          .Where(x => (x.U_UserID_Sender == userId && x.IsActive != isArchived)
                                      || x.MES_RecipientsMES_Message.Any(r => r.U_UserID == userId && r.IsActive != isArchived))
                          .ToList();
    }
}
