/*
 * Code-behind for a transient help dialog view whose close button publishes a close-user-dialog
 * event through the event aggregator. Because KeepAlive is false, Prism removes the view from its
 * region once it is no longer active.
 */
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Events;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.UI.Views.Dialogs.Events;
using Prism.Events;
using Prism.Navigation.Regions;
using System.Windows;
using System.Windows.Controls;

namespace SOLVONEX.UI.Views.Modules.Scheduling.Views;

/// <summary>
/// Interaction logic for HelpView.xaml
/// </summary>
[RegisterDependency(DependencyReuse.Transient, ViewName = "HelpView")]
public partial class HelpView : UserControl, IRegionMemberLifetime
{
    public HelpView()
    {
        InitializeComponent();
    }

    public bool KeepAlive => false;

    private void CloseDialog_Click(object sender, RoutedEventArgs e)
    {
        var eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
        eventAggregator.GetEvent<PubSubEvent<ICloseUserDialogEvent>>().Publish(new CloseUserDialogEvent());
    }
}
