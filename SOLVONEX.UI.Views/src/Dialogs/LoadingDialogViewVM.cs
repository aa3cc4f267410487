/*
 * Tracks the messages shown by the loading dialog. ShowDialog adds a message and returns it, and
 * HideDialog removes the message with a matching ID. Both run their change through
 * TaskHelper.ExecuteSync. Each collection change recomputes IsVisible and HasError, so the dialog
 * stays visible while any message remains and is flagged when any remaining message is an error.
 */
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Common;
using Microsoft.Extensions.Logging;
using Prism.Events;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace SOLVONEX.UI.Views.Dialogs;

#region NavigationAware ViewModel

[RegisterDependency<ILoadingDialogService>(DependencyReuse.Singleton)]
public class LoadingDialogViewVM : NavigationAwareViewModel, ILoadingDialogService
{
    #region Private variables
    private bool _hasError;
    private bool _isVisible;

    #endregion

    public LoadingDialogViewVM(ILogger logger, IEventAggregator aggregator) : base(logger, aggregator)
    {
        // This must run in the constructor so LoadingMessages exists and is subscribed before
        // ShowDialog or HideDialog use it.
        Initialize();
    }

    #region Property

    public bool HasError
    {
        get { return _hasError; }
        set { _hasError = value; RaisePropertyChanged(); }
    }

    public bool IsVisible
    {
        get { return _isVisible; }
        set { _isVisible = value; RaisePropertyChanged(); }
    }
    public ObservableCollection<LoadingDialogMessage> LoadingMessages { get; set; }
    #endregion

    #region Event Handlers

    private void LoadingMessages_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Both flags are derived from the whole collection on each change. For example, removing
        // the only error message while a normal one remains keeps IsVisible true but sets HasError
        // false.
        IsVisible = LoadingMessages.Any();
        HasError = LoadingMessages.Any(x => x.IsError);
    }
    #endregion

    #region Methods

    public void HideDialog(Guid id)
    {
        TaskHelper.ExecuteSync(() =>
        {
            LoadingDialogMessage? entity = LoadingMessages.FirstOrDefault(x => x.ID == id);
            // An unknown or already removed ID finds nothing and leaves the collection unchanged.
            if (entity != null) LoadingMessages.Remove(entity);
        });
    }
    #endregion

    #region Private methods
    private void Initialize()
    {
        LoadingMessages = new ObservableCollection<LoadingDialogMessage>();
        LoadingMessages.CollectionChanged += LoadingMessages_CollectionChanged;
    }
    #endregion

    public ILoadingDialogMessage ShowDialog(string message, bool isError = false, Action repeatAction = null)
    {
        var newMessage = new LoadingDialogMessage(message, isError, repeatAction);
        TaskHelper.ExecuteSync(() =>
        {
            LoadingMessages.Add(newMessage);
        });

        // The returned object is the one added to the collection, so its ID is the one HideDialog
        // matches on.
        return newMessage;
    }
}
#endregion
