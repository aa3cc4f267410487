using System.Security.Cryptography;
using Microsoft.Extensions.Logging.Abstractions;
using Prism.Events;
using Prism.Navigation;
using Prism.Navigation.Regions;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Events;
using SOLVONEX.SharedLibrary.Regions;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.Tests.DataLayer;
using SOLVONEX.UI.Views.Dialogs;
using SOLVONEX.UI.Views.Navigation;
using Xunit;

namespace SOLVONEX.Tests.Dialogs;

public class ChangePasswordTests
{
    /// <summary>
    /// The dialog region as the navigation module leaves it: its context holds the user's id.
    /// </summary>
    private sealed class DialogRegion(object context) : IRegionManager, IRegion
    {
        /// <summary>
        /// Holds the id of the user whose password is changed, here 1.
        /// </summary>
        public object Context { get; set; } = context;
        /// <summary>
        /// Maps only the dialog region, and to this instance, so the dialog reads the context from
        /// here.
        /// </summary>
        public IDictionary<string, IRegion> Regions => new Dictionary<string, IRegion> { [RegionNames.DIALOG_REGION] = this };
        public void RemoveAll() { }
        public void RequestNavigate(string regionName, string source) { }
        public void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters) { }
    }

    // User 1 ("admin") with the password "geheim1", stored as the dialog stores a new one.
    private static (ChangePasswordDialogViewVM vm, U_Users user, TimeScheduleEntities ctx, List<bool> closed) Dialog()
    {
        var ctx = World.Create();
        var user = ctx.U_Users.Find(1);
        // A salt size of 20 gives a random 20-byte salt. GetBytes(20) derives a 20-byte hash with
        // the class's default iteration count and hash algorithm.
        using (var pbkdf2 = new Rfc2898DeriveBytes("geheim1", 20))
            (user.PasswordSalt, user.Password, user.IsActive) = (pbkdf2.Salt, pbkdf2.GetBytes(20), true);
        ctx.SaveChanges();
        var repository = new TestRepository { Context = ctx, U_Users = ctx.U_Users.ToDictionary(x => x.U_UserID) };
        var aggregator = new EventAggregator();
        var closed = new List<bool>();
        // Records each dialog result, so a test can see whether and how the dialog closed.
        aggregator.GetEvent<PubSubEvent<ICloseUserDialogEvent>>().Subscribe(e => closed.Add(((SOLVONEX.UI.Views.Dialogs.Events.CloseUserDialogEvent)e).DialogResult));
        // The fake data service supplies only DataRepository, which holds just the users.
        var vm = new ChangePasswordDialogViewVM(Fake<IDataService>.With(new { DataRepository = (IDataRepository)repository }), new DialogRegion(1), null, NullLogger.Instance, aggregator);
        return (vm, user, ctx, closed);
    }

    private static void Submit(ChangePasswordDialogViewVM vm, string oldPassword, string newPassword)
    {
        (vm.OldPassword, vm.NewPassword1, vm.NewPassword2) = (oldPassword, newPassword, newPassword);
        vm.SubmitCommand.Execute();
    }

    private static U_Users Stored(TimeScheduleEntities ctx)
    {
        // Clearing the tracker makes the read return the stored row, not the tracked user.
        ctx.ChangeTracker.Clear();
        return ctx.U_Users.Single(x => x.U_UserID == 1);
    }

    [Fact]
    public void RightOldPasswordStoresTheNewOneAndClosesTheDialog()
    {
        var (vm, _, ctx, closed) = Dialog();

        Submit(vm, "geheim1", "neues99");

        Assert.Equal([true], closed);
        var stored = Stored(ctx);
        // A successful change resets the attempts to 0 and writes token 1.
        Assert.Equal((0, 1), (stored.LoginAttempts, stored.H_LastUpdateTokenID));
        // CheckLogin gives null when the login passes: the new password now works and the old one
        // does not.
        Assert.Null(LoginViewVM.CheckLogin([stored], "admin", "neues99", out _));
        Assert.NotNull(LoginViewVM.CheckLogin([Stored(ctx)], "admin", "geheim1", out _));
    }

    [Fact]
    public void EachWrongOldPasswordCountsAnAttemptAndThreeBlockTheChange()
    {
        var (vm, user, ctx, closed) = Dialog();

        for (var attempt = 1; attempt <= 3; attempt++)
        {
            Submit(vm, "falsch", "neues99");
            // The count grows on the tracked user with each wrong try, and the old password field
            // is emptied.
            Assert.Equal(attempt, user.LoginAttempts);
            Assert.Equal("Das alte Passwort ist falsch! Sie haben maximal 3 Versuche.", vm.WarningMessage);
            Assert.Null(vm.OldPassword);
        }

        // After three wrong tries even the right old password is refused.
        Submit(vm, "geheim1", "neues99");

        Assert.StartsWith("Sie haben das alte Password zu oft falsch eingegben.", vm.WarningMessage);
        Assert.Empty(closed);
        var stored = Stored(ctx);
        Assert.Equal(3, stored.LoginAttempts);
        // With the count reset, the old password still passes, so the blocked submit changed
        // nothing.
        stored.LoginAttempts = 0;
        Assert.Null(LoginViewVM.CheckLogin([stored], "admin", "geheim1", out _));
    }

    [Theory]
    [InlineData(null, "neues99", "neues99", "Bitte geben Sie das alte Passwort ein.")]
    [InlineData("geheim1", "kurz", "kurz", "Bitte geben Sie mindestens 6 Zeichen als neues Passwort ein.")]
    [InlineData("geheim1", "neues99", "neues98", "Die Bestätigung des neuen Passwords ist nicht identisch!")]
    public void IncompleteInputKeepsSubmitDisabled(string oldPassword, string newPassword1, string newPassword2, string warning)
    {
        var (vm, _, _, _) = Dialog();

        (vm.OldPassword, vm.NewPassword1, vm.NewPassword2) = (oldPassword, newPassword1, newPassword2);

        // The warning is set as the fields are assigned, without any submit.
        Assert.Equal(warning, vm.WarningMessage);
        Assert.False(((System.Windows.Input.ICommand)vm.SubmitCommand).CanExecute(null));
    }
}
