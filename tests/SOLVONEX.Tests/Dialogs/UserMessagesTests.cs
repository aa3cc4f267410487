using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.DataModel;
using SOLVONEX.Tests.DataLayer;
using Xunit;

namespace SOLVONEX.Tests.Dialogs;

public class UserMessagesTests
{
    [Fact]
    public void UserGetsTheMessagesSentOrAddressedToThemThatTheyDidNotArchiveWithAllRecipients()
    {
        using var ctx = World.Create();
        ctx.Add(new U_Users { U_UserID = 3, LastName = "Dritter", LoginName = "dritter", TY_U_UserAccessTypeID = 3, C_CompanyID = 1 });
        // The recipients below refer to a message state, so a state row is stored alongside them.
        ctx.Add(new TY_MES_MessageStates { TY_MES_MessageStateID = (short)MessageState.Uncommitted, Name = "ungelesen" });
        var toTwo = new MES_Messages { Header = "An zwei", U_UserID_Sender = 1, IsActive = true };
        toTwo.MES_RecipientsMES_Message.Add(new MES_Recipients { U_UserID = 2, IsActive = true, TY_MES_MessageStateID = 1 });
        // User 3 has archived it.
        toTwo.MES_RecipientsMES_Message.Add(new MES_Recipients { U_UserID = 3, IsActive = false, TY_MES_MessageStateID = 1 });
        var answer = new MES_Messages { Header = "Antwort", U_UserID_Sender = 2, IsActive = true };
        answer.MES_RecipientsMES_Message.Add(new MES_Recipients { U_UserID = 1, IsActive = true, TY_MES_MessageStateID = 1 });
        ctx.AddRange(toTwo, answer);
        ctx.Store();
        var provider = new TestRepository { Context = ctx }.MySqlProvider;

        // User 2 receives "An zwei" and sent "Antwort".
        Assert.Equal(["An zwei", "Antwort"], provider.GetUserMessages(2, false).Select(x => x.Header).Order());
        // User 1 sent "An zwei" and receives "Antwort".
        Assert.Equal(["An zwei", "Antwort"], provider.GetUserMessages(1, false).Select(x => x.Header).Order());
        // The sender sees every recipient, including user 3 who archived the message.
        Assert.Equal([2, 3], provider.GetUserMessages(1, false).Single(x => x.Header == "An zwei").MES_RecipientsMES_Message.Select(x => x.U_UserID).Order());
        // An inactive recipient row hides the message from user 3 unless the second argument is
        // true.
        Assert.Empty(provider.GetUserMessages(3, false));
        Assert.Equal("An zwei", provider.GetUserMessages(3, true).Single().Header);
    }
}
