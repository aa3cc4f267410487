using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Events;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.Shell.ShellEvents;
using Prism.Events;
using Prism.Mvvm;

namespace SOLVONEX.Shell
{
    /// <summary>
    /// ViewModel of the main shell window.
    /// </summary>
    [RegisterDependency(Reuse = DependencyReuse.Singleton)]
    public class MainShellVM : BindableBase
    {
        private string _applicationTitle = "ellenex Stundenlisten";

        /// <summary>
        /// Initializes a new instance of the MainShellVM class.
        /// </summary>
        public MainShellVM()
        {
            // Runs in the constructor, so the event aggregator must already be resolvable through
            // the service locator when this singleton is created.
            Initialize();
        }

        /// <summary>
        /// Gets or sets the title of the application.
        /// </summary>
        public string ApplicationTitle
        {
            get => _applicationTitle;
            set
            {
                _applicationTitle = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Initializes the ViewModel.
        /// </summary>
        void Initialize()
        {
            ServiceLocator.Current.GetInstance<IEventAggregator>()
                .GetEvent<PubSubEvent<IChangeApplicationTitleEvent>>()
                .Subscribe(OnChangeApplicationTitle, ThreadOption.UIThread, true);
        }

        /// <summary>
        /// Notifies the application that it is closing.
        /// </summary>
        public bool NotifyClosing()
        {
            // Subscribers run synchronously during Publish. Any one that calls InterceptClose
            // blocks this close, and that subscriber is expected to drive FinalizeShutdown itself.
            bool close = false;
            ApplicationClosingNotification notification = new ApplicationClosingNotification();
            ServiceLocator.Current.GetInstance<IEventAggregator>()
                .GetEvent<PubSubEvent<IApplicationClosingNotification>>()
                .Publish(notification);
            if (!notification.CanClose)
            {
                close = true;
            }
            return close;
        }

        private void OnChangeApplicationTitle(IChangeApplicationTitleEvent obj)
        {
            ApplicationTitle = obj.NewTitle;
        }
    }
}
