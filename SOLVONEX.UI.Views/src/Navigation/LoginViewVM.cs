using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Events;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Common;
using SOLVONEX.UI.Views.Navigation.Events;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace SOLVONEX.UI.Views.Navigation
{
    [RegisterDependency]
    public class LoginViewVM : NavigationAwareViewModel
    {
        private bool _isReady;
        private string _loginName;
        private string _message;

        /// <summary>
        /// Connects and loads the central data right away (the database is chosen on the way), so the
        /// login can check the users once IsReady is set.
        /// </summary>
        public LoginViewVM(IDataService dataService, ISettingsService settingsService, INavigationStatusService statusService, ILogger logger, IEventAggregator aggregator) : base(logger, aggregator)
        {
            DataService = dataService;
            SettingsService = settingsService;
            StatusService = statusService;
            LoginName = settingsService.LastUserLogin;
            LoginCommand = new DelegateCommand(Login, () => IsReady);
            if (dataService.DataRepository.IsInitialized)
                IsReady = true;
            else
                dataService.ContinueInitialized(ds => ds.DataRepository.Initialize(ds, ok => IsReady = ok));
        }

        public IDataService DataService { get; }

        public bool IsReady
        {
            get => _isReady;
            set { _isReady = value; LoginCommand.RaiseCanExecuteChanged(); RaisePropertyChanged(); }
        }

        public DelegateCommand LoginCommand { get; }

        public string LoginName
        {
            get => _loginName;
            set { _loginName = value; RaisePropertyChanged(); }
        }

        public string Message
        {
            get => _message;
            set { _message = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// Set by the view from its PasswordBox.
        /// </summary>
        public string Password { get; set; }

        public ISettingsService SettingsService { get; }

        public INavigationStatusService StatusService { get; }

        /// <summary>
        /// Finds the active user by login name and checks the password with the PBKDF2 hash that
        /// ChangePasswordDialogViewVM stores (salted, 20 bytes). A wrong password counts an attempt;
        /// from the third one on the user is locked. Returns null on success, otherwise the message.
        /// </summary>
        public static string CheckLogin(IEnumerable<U_Users> users, string loginName, string password, out U_Users user)
        {
            user = users.FirstOrDefault(x => string.Equals(x.LoginName, loginName, StringComparison.OrdinalIgnoreCase));
            if (user == null || !user.IsActive)
                return "Der Benutzer ist unbekannt oder nicht aktiv.";
            if (user.LoginAttempts < 3)
            {
                using (Rfc2898DeriveBytes db = new Rfc2898DeriveBytes(password ?? "", user.PasswordSalt))
                {
                    if (db.GetBytes(20).SequenceEqual(user.Password))
                    {
                        user.LoginAttempts = 0;
                        return null;
                    }
                }
                user.LoginAttempts++;
                if (user.LoginAttempts < 3)
                    return "Das Passwort ist falsch! Sie haben maximal 3 Versuche.";
            }
            return "Das Passwort wurde zu oft falsch eingegeben. Bitte wenden Sie sich an einen Administrator.";
        }

        /// <summary>
        /// On success the login row is written (SetCurrentUser), the login name remembered and the
        /// login published, which brings up header and menu. A failure saves the counted attempt.
        /// </summary>
        private void Login()
        {
            Message = CheckLogin(DataService.DataRepository.U_Users.Values, LoginName, Password, out U_Users user);
            if (Message != null)
            {
                if (user != null)
                    DataService.DataRepository.SaveChanges(null, "Speichere Login Information", "SOLVONEX.UI.Views.Navigation.LoginViewVM.Login(WrongPwd)");
                return;
            }
            StatusService.SetCurrentUser(user, ok =>
            {
                if (!ok) return;
                SettingsService.LastUserLogin = user.LoginName;
                Aggregator.GetEvent<PubSubEvent<IUserLoginEvent>>().Publish(new UserLoginEvent(user));
            });
        }
    }
}
