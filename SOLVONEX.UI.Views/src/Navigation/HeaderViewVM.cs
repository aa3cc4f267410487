using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Events;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Common;
using SOLVONEX.UI.Views.Dialogs.Events;
using SOLVONEX.UI.Views.Navigation.Events;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Events;
using System;

namespace SOLVONEX.UI.Views.Navigation
{
    /// <summary>
    /// Shows the logged-in user; each button publishes the event the navigation module answers.
    /// </summary>
    [RegisterDependency]
    public class HeaderViewVM : NavigationAwareViewModel
    {
        public HeaderViewVM(INavigationStatusService statusService, ILogger logger, IEventAggregator aggregator) : base(logger, aggregator)
        {
            StatusService = statusService;
            // Each command only publishes an event. Handling belongs to whichever module
            // subscribes to that event type.
            ShowUserMessagesCommand = Publish<IShowUserMessagesEvent>(() => new ShowUserMessagesEvent());
            ShowVersionCommand = Publish<IShowVersionDialogEvent>(() => new ShowVersionDialogEvent());
            ShowBugReportCommand = Publish<IShowBugReportDialogEvent>(() => new ShowBugReportDialogEvent());
            // CurrentUser is dereferenced when the command executes, not here, so a user must be
            // logged in by the time it is clicked.
            ChangePasswordCommand = Publish<IShowUserDialogEvent>(() => new ShowChangePasswordDialogEvent(StatusService.CurrentUser.U_UserID));
            LogoutCommand = Publish<IUserLogoutEvent>(() => new UserLogoutEvent());
        }

        public DelegateCommand ChangePasswordCommand { get; }

        public DelegateCommand LogoutCommand { get; }

        public DelegateCommand ShowBugReportCommand { get; }

        public DelegateCommand ShowUserMessagesCommand { get; }

        public DelegateCommand ShowVersionCommand { get; }

        public INavigationStatusService StatusService { get; }

        /// <summary>
        /// The payload factory runs on every execution, so each click publishes a new event built
        /// from current values.
        /// </summary>
        private DelegateCommand Publish<T>(Func<T> payload)
        {
            return new DelegateCommand(() => Aggregator.GetEvent<PubSubEvent<T>>().Publish(payload()));
        }
    }
}
