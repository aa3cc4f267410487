/*
 * Enumerates the mailbox folders a message dialog distinguishes, New, Inbox, Sent and Trash, with
 * implicit values starting at zero.
 */
using SOLVONEX.Modules.DataLayer;
using SOLVONEX.SharedLibrary;
using SOLVONEX.SharedLibrary.Constants;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Controls.Extensions;
using Microsoft.EntityFrameworkCore;
using Prism.Commands;
using Prism.Mvvm;

namespace SOLVONEX.UI.Views.Dialogs;

public enum MessageBoxType
{
    New,
    Inbox,
    Sent,
    Trash
}
