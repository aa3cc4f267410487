using System.Security.Cryptography;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.UI.Views.Navigation;
using Xunit;

namespace SOLVONEX.Tests.Shell;

public class LoginTests
{
    private const string WrongPassword = "Das Passwort ist falsch! Sie haben maximal 3 Versuche.";

    // Hashed as ChangePasswordDialogViewVM stores a new password: 20-byte salt, 20-byte PBKDF2 hash.
    private static U_Users User(string login, string password, bool isActive = true)
    {
        // The constructor draws a random 20-byte salt; iterations and hash are the library
        // defaults, which CheckLogin has to use as well.
        using var pbkdf2 = new Rfc2898DeriveBytes(password, 20);
        return new U_Users { U_UserID = 7, LoginName = login, IsActive = isActive, PasswordSalt = pbkdf2.Salt, Password = pbkdf2.GetBytes(20) };
    }

    [Fact]
    public void RightPasswordFindsTheUserByLoginNameAndClearsTheAttempts()
    {
        var user = User("mmuster", "geheim1");
        user.LoginAttempts = 2;

        // The login name is matched without regard to case; the other user has the same password
        // but a different login.
        Assert.Null(LoginViewVM.CheckLogin([User("other", "geheim1"), user], "MMuster", "geheim1", out var found));
        Assert.Same(user, found);
        // A successful login resets the attempts from 2 to 0.
        Assert.Equal(0, user.LoginAttempts);
    }

    [Fact]
    public void WrongPasswordCountsAttemptsAndTheThirdLocksTheUser()
    {
        U_Users[] users = [User("mmuster", "geheim1")];

        Assert.Equal(WrongPassword, LoginViewVM.CheckLogin(users, "mmuster", "falsch", out _));
        Assert.Equal(WrongPassword, LoginViewVM.CheckLogin(users, "mmuster", "falsch", out _));
        var locked = LoginViewVM.CheckLogin(users, "mmuster", "falsch", out _);
        Assert.StartsWith("Das Passwort wurde zu oft falsch eingegeben.", locked);
        // The third wrong password sets the count to 3 and locks the user.
        Assert.Equal(3, users[0].LoginAttempts);

        // Locked: the right password is refused too and no further attempt is counted.
        Assert.Equal(locked, LoginViewVM.CheckLogin(users, "mmuster", "geheim1", out _));
        Assert.Equal(3, users[0].LoginAttempts);
    }

    [Theory]
    [InlineData("mmuster", false)]
    [InlineData("unbekannt", true)]
    public void InactiveOrUnknownUserIsRefused(string login, bool isActive)
    {
        var user = User("mmuster", "geheim1", isActive);

        Assert.Equal("Der Benutzer ist unbekannt oder nicht aktiv.", LoginViewVM.CheckLogin([user], login, "geheim1", out _));
        // Inactive or unknown users never add to the attempt count.
        Assert.Equal(0, user.LoginAttempts);
    }
}
