/*
 * Main window whose DataContext is its view model, which it asks before closing whether closing
 * may proceed.
 */
using System.Windows;
using SOLVONEX.SharedLibrary.DependencyInjection;

namespace SOLVONEX.Shell;

/// <summary>
/// Interaction logic for MainShell.xaml
/// </summary>
[RegisterDependency(Reuse = DependencyReuse.Singleton)]
public partial class MainShell : Window
{
    public MainShell(MainShellVM viewModel)
    {
        ViewModel = viewModel;
        InitializeComponent();
    }

    public MainShellVM? ViewModel
    {
        private get => DataContext as MainShellVM;
        set => DataContext = value;
    }

    private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        // NotifyClosing returns true when a subscriber intercepted the close, which cancels it;
        // without a view model the window closes.
        e.Cancel = ViewModel?.NotifyClosing() ?? false;
    }
}
