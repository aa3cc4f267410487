using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary;
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Events;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.SharedLibrary.Services;
using Prism.Events;
using System;

namespace SOLVONEX.Shell.Services
{
    /// <summary>
    /// Singleton, so CurrentUser and CurrentLogin are shared by every consumer for the process
    /// lifetime.
    /// </summary>
    [RegisterDependency(typeof(INavigationStatusService), DependencyReuse.Singleton)]
    public class NavigationStatusService : INavigationStatusService
    {
        #region constructor

        public NavigationStatusService()
        {
            Initialize();
        }

        #endregion constructor

        #region public properties

        public Version ClientVersion { get; private set; }

        public U_Logins CurrentLogin { get; private set; }

        public U_Users CurrentUser
        {
            get; private set;
        }

        #endregion public properties

        #region public methods

        /// <summary>
        /// A non-null user adds a new login row. Null stamps LogoutDate on the open login and drops
        /// it. Both paths save and report through completedAction.
        /// </summary>
        public void SetCurrentUser(U_Users currentUser, Action<bool> completedAction)
        {
            CurrentUser = currentUser;
            var dataService = ServiceLocator.Current.GetInstance<IDataService>();
            if (currentUser != null)
            {
                CurrentLogin = new U_Logins()
                {
                    U_UserID = currentUser.U_UserID,
                    H_Created = DateTime.Now,
                    LoginDate = DateTime.Now,
                    SessionId = ClientSessionID
                };
                dataService.DataRepository.Context.U_Logins.Add(CurrentLogin);
            }
            else if (CurrentLogin != null)
            {
                CurrentLogin.LogoutDate = DateTime.Now;
                CurrentLogin = null;
            }
            dataService.DataRepository.SaveChanges(completedAction, "Speichere Login-Informationen", "SOLVONEX.Shell.Services.NavigationStatusService.SetCurrentUser()");
        }

        /// <summary>
        /// Type 4 counts as both administrative and read-only. For a logged-in user, write and
        /// read-only access are exact complements.
        /// </summary>
        public bool HasUserAdministrativeAccess => CurrentUser != null && (CurrentUser.TY_U_UserAccessTypeID == 1 || CurrentUser.TY_U_UserAccessTypeID == 2 || CurrentUser.TY_U_UserAccessTypeID == 4);

        public bool HasUserSystemAdminAccess => CurrentUser != null && CurrentUser.TY_U_UserAccessTypeID == 1;

        public bool HasUserWriteAccess => CurrentUser != null && CurrentUser.TY_U_UserAccessTypeID != 4 && CurrentUser.TY_U_UserAccessTypeID != 5;

        public bool HasUserReadOnlyAccess => CurrentUser != null && (CurrentUser.TY_U_UserAccessTypeID == 4 || CurrentUser.TY_U_UserAccessTypeID == 5);

        #endregion public methods

        #region private methods

        private void Initialize()
        {
            ClientVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<PubSubEvent<IApplicationClosingNotification>>().Subscribe(OnApplicationClosing);
        }

        private void OnApplicationClosing(IApplicationClosingNotification obj)
        {
            if (CurrentUser != null)
            {
                // Registers as interceptor so shutdown waits until the logout save completes. The
                // callback marks this interceptor done and finalises.
                obj.InterceptClose(this);
                SetCurrentUser(null, _ => { obj.Intercepters[this] = true; obj.FinalizeShutdown(); });
            }
        }

        #endregion private methods

        #region private vars

        /// <summary>
        /// Static, so every login in one process shares this session ID.
        /// </summary>
        private static readonly Guid ClientSessionID = Guid.NewGuid();

        #endregion private vars
    }
}
