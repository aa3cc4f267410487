/*
 * View model for a comment dialog that is opened for one event. OnNavigatedTo reads the event's
 * GUID from the navigation parameters, and the Comment setter keeps CommentState in step with the
 * text. Submit publishes a CommentDialogSubmit holding the comment and the GUID, then closes the
 * dialog with a true result. Cancel only closes it with a false result. Both close paths go
 * through a CloseUserDialogEvent on the aggregator.
 */
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Events;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Common;
using SOLVONEX.UI.Views.Dialogs.Events;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation.Regions;
using System;

namespace SOLVONEX.UI.Views.Modules.Scheduling.Views
{
    [RegisterDependency]
    public class CommentDialogViewVM : NavigationAwareViewModel
    {
        private string _comment = null!;
        /// <summary>
        /// Set to 3 while the comment is null, empty or whitespace and to 1 otherwise; the
        /// constructor starts it at 3.
        /// </summary>
        private int _commentState;

        public CommentDialogViewVM(
            IDataService dataService,
            INavigationStatusService statusService,
            ILogger logger,
            IEventAggregator aggregator) :
            base(logger, aggregator)
        {
            DataService = dataService;
            StatusService = statusService;
            // Runs in the constructor, so both commands and the initial CommentState exist before
            // any binding reads them.
            Initialize();
        }

        public DelegateCommand CancelCommand { get; set; } = null!;
        public IDataService DataService { get; set; }
        public Guid EventGuid { get; set; }

        public string Comment
        {
            get => _comment;
            set
            {
                // The field is assigned before OnCommentChanged runs so that CommentState is
                // derived from the new text; CommentState's change notification is therefore
                // raised before Comment's.
                _comment = value;
                OnCommentChanged();
                RaisePropertyChanged();
            }
        }

        public int CommentState
        {
            get => _commentState;
            set { _commentState = value; RaisePropertyChanged(); }
        }

        public INavigationStatusService StatusService { get; set; }

        public DelegateCommand SubmitCommand { get; set; } = null!;

        private void Cancel()
        {
            CloseDialog(false);
        }

        private void CloseDialog(bool result)
        {
            // Publishes through the injected Aggregator under the interface type
            // ICloseUserDialogEvent, so only subscribers to PubSubEvent<ICloseUserDialogEvent>
            // receive it.
            Aggregator.GetEvent<PubSubEvent<ICloseUserDialogEvent>>().Publish(
                new CloseUserDialogEvent { DialogResult = result });
        }

        private void Initialize()
        {
            SubmitCommand = new DelegateCommand(Submit);
            CancelCommand = new DelegateCommand(Cancel);

            this.CommentState = 3;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // A missing parameter becomes an empty string, and Guid.Parse throws FormatException
            // for that or for any text that is not a GUID.
            this.EventGuid = Guid.Parse(navigationContext.Parameters["EventGuid"]?.ToString() ?? "");
        }

        private void OnCommentChanged()
        {
            // For example, "  " yields 3 and "ok" yields 1.
            CommentState = string.IsNullOrWhiteSpace(Comment) ? 3 : 1;
        }

        private void Submit()
        {
            // Nothing here checks CommentState, so a blank comment is published as is. The event
            // goes out before the dialog is closed.
            ServiceLocator.Current.GetInstance<IEventAggregator>()
                .GetEvent<PubSubEvent<CommentDialogSubmit>>()
                .Publish(new CommentDialogSubmit() { Comment = Comment, EventGuid = EventGuid });

            CloseDialog(true);
        }
    }
}
