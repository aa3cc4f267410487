/*
 * Backs a dialog that changes a user's password. The user id is taken from the DialogRegion
 * context when the view model is built. Every edit of the three password fields re-runs
 * ValidateInput, which sets WarningMessage and IsInputValid and thereby enables or disables
 * SubmitCommand. Submit looks the user up in DataService.DataRepository and refuses once three
 * wrong old passwords have been counted. It then checks the old password against the stored PBKDF2
 * hash and salt, and on success stores a fresh salt and hash and publishes a close event. Wrong
 * attempts are counted on the user object and saved.
 */
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Events;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Common;
using SOLVONEX.UI.Views.Dialogs.Events;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation.Regions;
using System;
using System.Linq;
using System.Security.Cryptography;

namespace SOLVONEX.UI.Views.Dialogs
{
    [RegisterDependency]
    public class ChangePasswordDialogViewVM : NavigationAwareViewModel
    {
        #region Constructors

        public ChangePasswordDialogViewVM(IDataService dataService, IRegionManager regionManager, INavigationStatusService statusService, ILogger logger, IEventAggregator aggregator) : base(logger, aggregator)
        {
            DataService = dataService;
            StatusService = statusService;
            // RegionManager must be set before Initialize, which reads the dialog region's
            // context.
            RegionManager = regionManager;
            Initialize();
        }

        #endregion Constructors

        #region Properties

        public DelegateCommand CancelCommand { get; set; }

        public IDataService DataService { get; set; }

        private bool _isInputValid;
        public bool IsInputValid
        {
            get => _isInputValid;
            set 
            { 
                _isInputValid = value;
                // Makes SubmitCommand re-query IsInputValid, so the submit button follows
                // validation; SubmitCommand must therefore exist before the first ValidateInput
                // call.
                SubmitCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged();
            }
        }

        private string _newPassword1;
        public string NewPassword1
        {
            get { return _newPassword1; }
            set { _newPassword1 = value; ValidateInput(); RaisePropertyChanged(); }
        }

        private string _newPassword2;
        public string NewPassword2
        {
            get { return _newPassword2; }
            set { _newPassword2 = value; ValidateInput(); RaisePropertyChanged(); }
        }

        private string _oldPassword;
        public string OldPassword
        {
            get { return _oldPassword; }
            set { _oldPassword = value; ValidateInput(); RaisePropertyChanged(); }
        }

        public IRegionManager RegionManager { get; set; }

        public INavigationStatusService StatusService { get; set; }

        public DelegateCommand SubmitCommand { get; set; }

        /// <summary>
        /// Id of the user whose password is changed; it is also written to H_LastUpdateTokenID.
        /// </summary>
        public int UserID { get; private set; }

        private string _warningMessage;
        public string WarningMessage
        {
            get { return _warningMessage; }
            set { _warningMessage = value; RaisePropertyChanged(); }
        }

        #endregion Properties

        #region Methods

        private void ApplyNewPassword(U_Users user)
        {
            if (!string.IsNullOrWhiteSpace(NewPassword1))
            {
                // This constructor draws a random 20-byte salt and uses the class defaults of 1000
                // iterations and SHA-1, the same defaults IsOldPasswordValid relies on, so the
                // stored 20-byte hash can be re-derived later.
                using (Rfc2898DeriveBytes dbNew = new Rfc2898DeriveBytes(NewPassword1, 20))
                {
                    byte[] bytesNewPasswordSalt = dbNew.Salt;
                    byte[] bytesNewPasswordHash = dbNew.GetBytes(20);
                    user.PasswordSalt = bytesNewPasswordSalt;
                    user.Password = bytesNewPasswordHash;
                }
            }
            user.H_LastUpdate = DateTime.Now;
            user.H_LastUpdateTokenID = UserID;
            // A successful change also clears the wrong-attempt counter that Submit checks.
            user.LoginAttempts = 0;
        }

        private void Cancel()
        {
            CloseDialog(false);
        }

        private void CloseDialog(bool result)
        {
            Aggregator.GetEvent<PubSubEvent<ICloseUserDialogEvent>>().Publish(new CloseUserDialogEvent() { DialogResult = result });
        }

        private void Initialize()
        {
            // The cast throws unless the region's context holds a boxed int.
            UserID = (int)RegionManager.Regions["DialogRegion"].Context;
            // Created before ValidateInput runs, because the IsInputValid setter calls
            // RaiseCanExecuteChanged on this command.
            SubmitCommand = new DelegateCommand(Submit, () => IsInputValid);
            CancelCommand = new DelegateCommand(Cancel);
            // Runs once with all fields null, which leaves Submit disabled and shows the prompt
            // for the old password.
            ValidateInput();
        }

        private bool IsOldPasswordValid(U_Users user)
        {
            // The stored salt plus the same defaults reproduce the hash written by
            // ApplyNewPassword, and equal 20-byte sequences mean the old password matches.
            using (Rfc2898DeriveBytes dbOld = new Rfc2898DeriveBytes(OldPassword, user.PasswordSalt))
            {
                return dbOld.GetBytes(20).SequenceEqual(user.Password);
            }
        }

        private void Submit()
        {
            if (DataService.DataRepository.U_Users.ContainsKey(UserID))
            {
                U_Users user = DataService.DataRepository.U_Users[UserID];
                // Example: three wrong entries raise LoginAttempts from 0 to 3, and every later
                // submit stops here without checking the password.
                if (user.LoginAttempts >= 3)
                {
                    OldPassword = null;
                    NewPassword1 = null;
                    NewPassword2 = null;
                    // Assigned after the fields are cleared, because each cleared field re-runs
                    // ValidateInput, which would otherwise overwrite this message.
                    WarningMessage = "Sie haben das alte Password zu oft falsch eingegben. Melden Sie sich neu an.";
                    return;
                }
                if (IsOldPasswordValid(user))
                {
                    ApplyNewPassword(user);
                    // The callback receives true when saving worked; on false the dialog stays
                    // open and shows the error text.
                    DataService.DataRepository.SaveChanges((result) =>
                    {
                        if (result)
                        {
                            WarningMessage = null;
                            CloseDialog(true);
                            OldPassword = null;
                            NewPassword1 = null;
                            NewPassword2 = null;
                        }
                        else
                        {
                            WarningMessage = "Fehler beim Speichern des Passworts.";
                        }
                    }, "Speichern des Passwords", "SOLVONEX.UI.Views.Dialogs.ChangePasswordDialogViewVM.Submit(NewPwd)");
                }
                else
                {
                    // The incremented counter is saved at once without a callback, so it is stored
                    // even if the dialog is cancelled afterwards.
                    user.LoginAttempts++;
                    OldPassword = null;
                    // Set after OldPassword is cleared, for the same reason as the lockout
                    // message.
                    WarningMessage = "Das alte Passwort ist falsch! Sie haben maximal 3 Versuche.";
                    DataService.DataRepository.SaveChanges(null, "Speichere Login Information", "SOLVONEX.UI.Views.Dialogs.ChangePasswordDialogViewVM.Submit(WrongPwd)");
                }
            }
            else
            {
                WarningMessage = "Fehler beim Prüfen des Passworts: Ungültiger Benutzer.";
                OldPassword = null;
                NewPassword1 = null;
                NewPassword2 = null;
            }
        }

        private void ValidateInput()
        {
            // Checks run in order and stop at the first failure, keeping that message and
            // IsInputValid false; e.g. old "x" with new "abc12" fails the 6-character rule before
            // the confirmation is checked.
            IsInputValid = false;
            if (string.IsNullOrWhiteSpace(OldPassword))
            {
                WarningMessage = "Bitte geben Sie das alte Passwort ein.";
                return;
            }
            if (string.IsNullOrWhiteSpace(NewPassword1))
            {
                WarningMessage = "Bitte geben Sie das neue Passwort ein.";
                return;
            }
            // Length counts every character, spaces included; only an all-blank value is rejected
            // earlier.
            if (NewPassword1.Length < 6)
            {
                WarningMessage = "Bitte geben Sie mindestens 6 Zeichen als neues Passwort ein.";
                return;
            }
            if (string.IsNullOrWhiteSpace(NewPassword2))
            {
                WarningMessage = "Bitte geben Sie zur Bestätigung das neue Passwort erneut ein.";
                return;
            }
            // An ordinal, case-sensitive comparison of the two entries.
            if (NewPassword1!=NewPassword2)
            {
                WarningMessage = "Die Bestätigung des neuen Passwords ist nicht identisch!";
                return;
            }
            IsInputValid = true;
            WarningMessage = null;
        }

        #endregion Methods
    }
}
