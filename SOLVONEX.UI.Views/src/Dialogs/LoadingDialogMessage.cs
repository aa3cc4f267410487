/*
 * One message in the loading dialog, identified by a fresh Guid, with an optional retry action for
 * errors and a command that ends the process.
 */
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.SharedLibrary.Services;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Windows.Input;

namespace SOLVONEX.UI.Views.Dialogs
{
    public class LoadingDialogMessage : BindableBase, ILoadingDialogMessage
    {
        public LoadingDialogMessage(string message, bool isError, Action reapeatAction)
        {
            ID = Guid.NewGuid();
            Message = message;
            IsError = isError;
            RepeatAction = reapeatAction;
            if (RepeatAction != null)
            {
                // Exists only when an action was given; it hides this message by ID, then runs the
                // action once and clears it, so further clicks do nothing.
                ReapeatCommand = new DelegateCommand(() => 
                {
                    ServiceLocator.Current.GetInstance<ILoadingDialogService>().HideDialog(ID);
                    if (RepeatAction != null)
                    {
                        RepeatAction();
                        RepeatAction = null;
                    }
                });
            }
            CloseCommand = new DelegateCommand(() =>
            {
                // Exits the whole application with code 0, not just the dialog.
                System.Environment.Exit(0);
            });
        }
        public ICommand CloseCommand { get; private set; }

        public Guid ID { get; private set; }

        public bool IsError { get; private set; }

        /// <summary>
        /// Retry is offered only for error messages that were given an action.
        /// </summary>
        public bool IsRepeatable => IsError && ReapeatCommand != null;

        public string Message { get; private set; }

        public ICommand ReapeatCommand { get; private set; }

        public Action RepeatAction { get; private set; }
    }
}
