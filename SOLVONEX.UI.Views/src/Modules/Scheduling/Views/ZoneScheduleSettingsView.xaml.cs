/*
 * Code-behind for a scheduling view of zone settings; it only builds the XAML-defined tree.
 */
using SOLVONEX.SharedLibrary;
using SOLVONEX.UI.Controls;
using SOLVONEX.UI.Views.Modules.Scheduling.Items;
using Prism.Events;
using Prism.Ioc;
using System.Windows;
using System.Windows.Controls;
using ScrollViewer = System.Windows.Controls.ScrollViewer;
using UserControl = System.Windows.Controls.UserControl;

namespace SOLVONEX.UI.Views.Modules.Scheduling.Views;

/// <summary>
/// Interaction logic for ZoneScheduleSettingsView.xaml
/// </summary>
public partial class ZoneScheduleSettingsView : UserControl
{
   public ZoneScheduleSettingsView()
   {
      // Loads the XAML and creates its named elements.
      InitializeComponent();
   }
}
