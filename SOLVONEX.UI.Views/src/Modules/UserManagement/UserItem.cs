/*
 * Holds an editable copy of one user record for the user-management screen and writes it back to
 * the tracked entity on request. Initialize builds one validator per required field and then loads
 * the entity's values through RejectChanges. After that, each property setter validates, reports
 * pending differences to the parent so it can refresh its commands, and raises change
 * notification. AcceptChanges copies the values onto the entity, turning a typed password into a
 * salted hash. RejectChanges reloads them from the entity. The relationship lists depend on the
 * selected access level and are rebuilt when it changes.
 */
using System;
using System.Collections.ObjectModel;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary;
using SOLVONEX.SharedLibrary.GlobalEnums;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.UI.Views.Common;
using System.Linq;

namespace SOLVONEX.UI.Views.Modules.UserManagement
{
    public class UserItem : ChildViewModel<UserManagementViewVM, U_Users>
    {
        #region Fields

        /// <summary>
        /// Buffered edit values; HasChanges compares them against the entity (Child) until
        /// AcceptChanges copies them over.
        /// </summary>
        string _firstName;
        string _lastName;
        string _loginName;
        string _newPassword;
        string _token;
        string _emailAddress;
        TY_U_UserAccessTypes _userAccessType;

        #endregion

        #region Constructive
        public UserItem(UserManagementViewVM parent, U_Users user, bool isNewUser)
            : base(parent, user)
        {
            // Set before Initialize so the flag is already in place while the initial values load.
            this.IsNewUser = isNewUser;

            this.Initialize();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether this instance is new user.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is new user; otherwise, <c>false</c>.
        /// </value>
        public bool IsNewUser { get; set; }

        /// <summary>
        /// Gets the created timestamp of a user
        /// </summary>
        public string Created
        {
            get
            {
                // Built from the entity's stored timestamp and token id, not from the buffered
                // fields, so it reflects only accepted data.
                return TokenHelper.GetTokenString(this.Child.H_Created, this.Child.H_CreatedTokenID, TokenType.Created);
            }
        }

        /// <summary>
        /// Gets the display name for user management combobox
        /// </summary>
        public string DisplayName
        {
            get
            {
                // Reads the entity rather than the buffered names, so an edit shows here only
                // after AcceptChanges raises DisplayName. The placeholder last name is matched
                // exactly and shown alone; otherwise LastName "B" with FirstName "A" gives "B, A".
                return this.Child.LastName == "<neuer Benutzer>"
                    ? this.Child.LastName
                    : this.Child.LastName + ", " + this.Child.FirstName;
            }
        }

        public string FirstName
        {
            get { return this._firstName; }
            set
            {
                this._firstName = value;

                // Validation runs before EscalateChanges so the validator state is already current
                // when the parent refreshes its commands.
                this.FirstNameValidator.Validate();

                this.EscalateChanges();

                this.RaisePropertyChanged("FirstName");
            }
        }

        public ValidationState<UserItem> FirstNameValidator { get; set; }

        /// <summary>
        /// Stays false while Initialize loads values, which keeps EscalateChanges and
        /// OnUserAccessTypeChanged inactive during construction.
        /// </summary>
        public bool IsInitialized { get; private set; }

        public string LastName
        {
            get { return this._lastName; }
            set
            {
                this._lastName = value;

                this.LastNameValidator.Validate();

                this.EscalateChanges();

                this.RaisePropertyChanged("LastName");
            }
        }

        public ValidationState<UserItem> LastNameValidator { get; set; }

        public string LoginName
        {
            get { return this._loginName; }
            set
            {
                this._loginName = value;

                this.LoginNameValidator.Validate();

                this.EscalateChanges();

                this.RaisePropertyChanged("LoginName");
            }
        }

        public ValidationState<UserItem> LoginNameValidator { get; set; }

        public string NewPassword
        {
            get { return this._newPassword; }
            set
            {
                this._newPassword = value;

                this.PasswordValidator.Validate();

                this.EscalateChanges();

                this.RaisePropertyChanged("NewPassword");
            }
        }

        public ValidationState<UserItem> PasswordValidator { get; set; }

        public ObservableCollection<RelationShipManagementViewVM> Relationships { get; private set; }

        public string Token
        {
            get { return this._token; }
            set
            {
                this._token = value;

                this.TokenValidator.Validate();

                this.EscalateChanges();

                this.RaisePropertyChanged("Token");
            }
        }
        
        public string EmailAddress
        {
            get { return this._emailAddress; }
            set
            {
                this._emailAddress = value;

                this.EscalateChanges();

                this.RaisePropertyChanged("EmailAddress");
            }
        }

        public ValidationState<UserItem> TokenValidator { get; set; }

        /// <summary>
        /// Mirrors the selected access type's id; HasChanges compares it and RefreshRelationships
        /// casts it to choose the relationship lists.
        /// </summary>
        public short TY_U_UserAccessTypeID { get; set; }

        /// <summary>
        /// Gets the last update timestamp of a user
        /// </summary>
        public string Updated
        {
            get
            {
                return TokenHelper.GetTokenString(this.Child.H_LastUpdate, this.Child.H_LastUpdateTokenID,
                    TokenType.Updated);
            }
        }

        public string UserAccessTypeName
        {
            get { return this.UserAccessType?.Name; }
        }

        public TY_U_UserAccessTypes UserAccessType
        {
            get { return this._userAccessType; }
            set
            {
                this._userAccessType = value;

                // A null selection keeps the previous id and leaves the relationship lists as they
                // are, but notification is still raised.
                if (value != null)
                {
                    this.TY_U_UserAccessTypeID = value.TY_U_UserAccessTypeID;

                    this.OnUserAccessTypeChanged();
                }

                this.EscalateChanges();

                this.RaisePropertyChanged("UserAccessType");
                // UserAccessTypeName is derived from UserAccessType, so it must be re-announced
                // alongside it.
                this.RaisePropertyChanged("UserAccessTypeName");
            }
        }
        #endregion

        #region Methods

        #region public methods

        /// <summary>
        /// Rfc2898DeriveBytes with a salt size of 20 generates a fresh random 20-byte salt and uses
        /// the library's default iteration count. GetBytes(20) returns a 20-byte derived key. The
        /// same password therefore yields a different hash on each call, and the salt must be
        /// stored with the hash to check the password later.
        /// </summary>
        public static (byte[] hashedPassword, byte[] passwordSalt) DerivePasswordAndSalt(string password)
        {
            using (var deriveBytes = new System.Security.Cryptography.Rfc2898DeriveBytes(password, 20))
            {
                var salt = deriveBytes.Salt;
                return (hashedPassword: deriveBytes.GetBytes(20), passwordSalt: salt);
            }
        }

        public bool AcceptChanges()
        {
            // Only an Invalid state blocks acceptance; any other state a validator holds lets the
            // save proceed.
            if (this.FirstNameValidator.State != ValidationState<UserItem>.Invalid
                && this.LastNameValidator.State != ValidationState<UserItem>.Invalid
                && this.LoginNameValidator.State != ValidationState<UserItem>.Invalid
                && this.TokenValidator.State != ValidationState<UserItem>.Invalid
                && this.PasswordValidator.State != ValidationState<UserItem>.Invalid)
            {
                // Entity Framework copies the values of this object's properties whose names match
                // entity properties, such as FirstName, LoginName and TY_U_UserAccessTypeID, onto
                // the entity's current values. Nothing in this method saves to the database.
                this.Parent.DataService.DataRepository.Context.Entry(this.Child).CurrentValues.SetValues(this);


                // A blank or whitespace-only entry leaves the stored hash and salt untouched.
                if (!string.IsNullOrWhiteSpace(this.NewPassword))
                {
                    var (hashedPassword, passwordSalt) = DerivePasswordAndSalt(this.NewPassword);
                    this.Child.PasswordSalt = passwordSalt;
                    this.Child.Password = hashedPassword;
                }

                this.Child.H_LastUpdate = DateTime.Now;
                this.Child.H_LastUpdateTokenID = this.Parent.StatusService.CurrentUser.U_UserID;

                // Clearing the plain text makes HasChanges stop reporting it. Because the entity
                // now has a password, the validator's re-run finds it valid.
                this.NewPassword = null;

                // Only relationship items with pending changes are accepted.
                this.Relationships.SelectMany(x => x.RelationshipItems).Where(x => x.HasChanges)
                    .ForEach(x => x.AcceptChanges());

                this.RaisePropertyChanged("DisplayName");
                this.RaisePropertyChanged("Updated");

                return true;
            }

            return false;
        }

        public bool HasChanges()
        {
            // A non-blank NewPassword counts as a change on its own, since the entity holds only
            // hash and salt to compare against.
            if (this.FirstName != this.Child.FirstName
                || this.LastName != this.Child.LastName
                || this.LoginName != this.Child.LoginName
                || this.Token != this.Child.Token
                || this.EmailAddress != this.Child.EmailAddress
                || this.TY_U_UserAccessTypeID != this.Child.TY_U_UserAccessTypeID
                || !string.IsNullOrWhiteSpace(this.NewPassword)
                || this.Relationships.SelectMany(x => x.RelationshipItems).Any(x => x.HasChanges))
                return true;

            return false;
        }

        #endregion

        #region private Methods
        void EscalateChanges()
        {
            // The parent's commands are refreshed only after initialization and only while some
            // difference from the entity exists.
            if (this.IsInitialized && this.HasChanges())
                this.Parent.RefreshCommands();
        }

        void Initialize()
        {
            // Created before RejectChanges runs below, because RejectChanges and HasChanges
            // enumerate it.
            this.Relationships = new ObservableCollection<RelationShipManagementViewVM>();

            // Every validator must exist before RejectChanges runs, because each setter it calls
            // invokes its field's validator.
            this.LastNameValidator = new ValidationState<UserItem>(this, validate =>
            {
                if (string.IsNullOrWhiteSpace(validate.Target.LastName))
                {
                    validate.State = ValidationState<UserItem>.Invalid;
                    validate.Message = "Sie müssen einen Nachnamen eintragen.";
                }
                else
                {
                    validate.State = ValidationState<UserItem>.Valid;
                    validate.Message = null;
                }
            });

            this.FirstNameValidator = new ValidationState<UserItem>(this, validate =>
            {
                if (string.IsNullOrWhiteSpace(validate.Target.FirstName))
                {
                    validate.State = ValidationState<UserItem>.Invalid;
                    validate.Message = "Sie müssen einen Vornamen eintragen.";
                }
                else
                {
                    validate.State = ValidationState<UserItem>.Valid;
                    validate.Message = null;
                }
            });

            this.TokenValidator = new ValidationState<UserItem>(this, validate =>
            {
                if (string.IsNullOrWhiteSpace(validate.Target.Token))
                {
                    validate.State = ValidationState<UserItem>.Invalid;
                    validate.Message = "Sie müssen ein Handzeichen eintragen.";
                }
                else
                {
                    validate.State = ValidationState<UserItem>.Valid;
                    validate.Message = null;
                }
            });

            this.LoginNameValidator = new ValidationState<UserItem>(this, validate =>
            {
                var loginName = validate.Target.LoginName;

                if (string.IsNullOrWhiteSpace(loginName))
                {
                    validate.State = ValidationState<UserItem>.Invalid;
                    validate.Message = "Sie müssen einen Login-Namen eintragen.";
                }
                else if (!string.IsNullOrWhiteSpace(loginName) &&
                         this.Parent.Users.Any(x => x.LoginName == loginName && !ReferenceEquals(x, this)))
                {
                    validate.State = ValidationState<UserItem>.Invalid;
                    validate.Message = "Dieser Login-Name ist bereits vergeben.";
                }
                else
                {
                    validate.State = ValidationState<UserItem>.Valid;
                    validate.Message = null;
                }
            });

            this.PasswordValidator = new ValidationState<UserItem>(this, validate =>
            {
                // A record with no stored password must receive one. Whitespace-only input counts
                // as none.
                if (validate.Target.Child.Password == null && string.IsNullOrWhiteSpace(this.NewPassword))
                {
                    validate.State = ValidationState<UserItem>.Invalid;
                    validate.Message = "Sie müssen ein Passwort festlegen.";
                }
                else if (!string.IsNullOrWhiteSpace(this.NewPassword) && NewPassword.Length < 6)
                {
                    validate.State = ValidationState<UserItem>.Invalid;
                    validate.Message = "Das Passwort muss aus mindestens 6 Zeichen bestehen.";
                }
                else
                {
                    validate.State = ValidationState<UserItem>.Valid;
                    validate.Message = null;
                }
            });

            // Loads the entity values into the buffered fields while IsInitialized is still false.
            // Relationships therefore stays empty after construction until RefreshRelationships is
            // called or the access type is changed.
            this.RejectChanges();

            this.IsInitialized = true;
        }

        void OnUserAccessTypeChanged()
        {
            // Skipped during the initial load; afterwards every non-null access-type assignment,
            // including one to the same type, rebuilds the lists.
            if (this.IsInitialized)
                this.RefreshRelationships();
        }

        /// <summary>
        /// Clearing first means switching access levels drops the previous assignments, including
        /// unsaved edits in them. Levels not listed, and Admin, get no relationship lists.
        /// </summary>
        public void RefreshRelationships()
        {
            this.Relationships.Clear();

            // The stored id is cast straight onto UserAccessLevel, so the lists depend on the id
            // values matching the enum members.
            switch ((UserAccessLevel) this.TY_U_UserAccessTypeID)
            {
                case UserAccessLevel.Admin:
                    break;
                case UserAccessLevel.CentralUser:
                    this.Relationships.Add(
                        new RelationShipManagementViewVM(RelationshipTypes.CentralUserToDivisionManager, (UserItem) this));
                    this.Relationships.Add(new RelationShipManagementViewVM(RelationshipTypes.CentralUserToObjects,
                        (UserItem) this));
                    break;
                case UserAccessLevel.DivisionManager:
                    this.Relationships.Add(
                        new RelationShipManagementViewVM(RelationshipTypes.DivisionManagerToEmployee, (UserItem) this));
                    this.Relationships.Add(new RelationShipManagementViewVM(RelationshipTypes.DivisionManagerToObjects,
                        (UserItem) this));
                    break;
                case UserAccessLevel.ReadOnlyObjectsLimited:
                    this.Relationships.Add(
                        new RelationShipManagementViewVM(RelationshipTypes.ReadOnlyUserToObjects, (UserItem) this));
                    break;
                default:
                    break;
            }
        }

        public void RejectChanges()
        {
            this.LastName = this.Child.LastName;
            this.FirstName = this.Child.FirstName;
            this.LoginName = this.Child.LoginName;
            this.EmailAddress = this.Child.EmailAddress;
            this.Token = this.Child.Token;
            this.NewPassword = null;

            // First throws InvalidOperationException if the parent list has no access type with
            // the entity's id. Once initialized, this assignment also triggers
            // RefreshRelationships.
            this.UserAccessType =
                this.Parent.UserAccessTypes.First(
                    x => x.TY_U_UserAccessTypeID == this.Child.TY_U_UserAccessTypeID);

            // After initialization the lists were just rebuilt by the access-type assignment
            // above, so this loop runs over the new relationship view models.
            this.Relationships.SelectMany(x => x.RelationshipItems).Where(x => x.HasChanges)
                .ForEach(x => x.RejectChanges());
        }
        #endregion 

        #endregion
    }

}
