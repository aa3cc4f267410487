/*
 * Hosts the user messages view, receiving its view model through the constructor and making it the
 * DataContext before the markup loads.
 */
#nullable disable

using SOLVONEX.SharedLibrary.DependencyInjection;
using System.Windows.Controls;

namespace SOLVONEX.UI.Views.Dialogs;

[RegisterDependency(ViewName = "UserMessagesView")]
public partial class UserMessagesView : UserControl
{
    public UserMessagesView(UserMessagesViewVM viewModel)
    {
        Import = viewModel;
        InitializeComponent();
    }

    public UserMessagesViewVM Import
    {
        set { DataContext = value; }
    }
}
