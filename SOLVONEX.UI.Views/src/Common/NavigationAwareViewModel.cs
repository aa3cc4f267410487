/*
 * Base class for Prism view models that take part in region navigation and report whether their
 * view is active. It stores the logger and event aggregator handed to the constructor for
 * subclasses. Each navigation request is accepted by the current instance, and the navigation
 * hooks do nothing until overridden. Setting IsActive fires IsActiveChanged first and then
 * PropertyChanged.
 */
using System;
using SOLVONEX.SharedLibrary;
using Microsoft.Extensions.Logging;
using Prism;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation.Regions;

namespace SOLVONEX.UI.Views.Common
{
    public abstract class NavigationAwareViewModel : BindableBase, INavigationAware, IRegionAware, IRegionMemberLifetime, IActiveAware
    {
        #region Fields

        private bool _isActive;

        #endregion Fields

        #region Constructors

        public NavigationAwareViewModel(ILogger logger, IEventAggregator aggregator)
        {
            Logger = logger;
            Aggregator = aggregator;
        }

        #endregion Constructors

        #region Properties

        public IEventAggregator Aggregator { get; private set; }

        #endregion Properties

        /// <summary>
        /// Always true, so Prism navigates to this existing instance instead of creating a new view
        /// for each request.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public virtual void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public virtual void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        public bool IsActive
        {
            get { return _isActive; }
            // No equality check, so assigning the current value still fires IsActiveChanged and
            // PropertyChanged.
            set
            {
                _isActive = value;
                OnIsActiveChanged();
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Left at false unless a subclass sets it, so Prism removes the view from its region once
        /// it is deactivated.
        /// </summary>
        public bool KeepAlive { get; protected set; }

        public ILogger Logger { get; private set; }

        protected virtual void OnIsActiveChanged()
        {
            if (IsActiveChanged != null)
                IsActiveChanged(this, new EventArgs());
        }

        public event EventHandler IsActiveChanged;
    }
}
