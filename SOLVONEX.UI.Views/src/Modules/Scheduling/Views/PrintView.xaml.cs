/*
 * Shows a document in a DocumentViewer inside the dialog region and offers closing and direct
 * printing. The viewer's Loaded handler stores the viewer in Viewer. DirectPrint sends that
 * viewer's document to the local default print queue and then closes the dialog. Passing a
 * fastPrint parameter of true when navigating here starts that print straight away. Closing
 * publishes the same close-user-dialog event the other dialog views use.
 */
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Events;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.UI.Views.Dialogs.Events;
using Microsoft.Extensions.Logging;
using Prism.Events;
using Prism.Navigation.Regions;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Xps;

namespace SOLVONEX.UI.Views.Modules.Scheduling.Views;

/// <summary>
/// Interaction logic for PrintView.xaml
/// </summary>
[RegisterDependency(DependencyReuse.Transient, ViewName = "PrintView")]
public partial class PrintView : UserControl, IRegionMemberLifetime, INavigationAware
{
    public PrintView()
    {
        // The DataContext wraps the dialog region's context and is set before InitializeComponent,
        // so the XAML bindings resolve against it from the start.
        DataContext = new ContextWrapper()
        {
            WrappedContext = ServiceLocator.Current.GetInstance<IRegionManager>().Regions["DialogRegion"].Context
        };
        InitializeComponent();
    }

    public bool KeepAlive => false;

    public System.Windows.Controls.DocumentViewer? Viewer { get; set; }

    private void CloseDialog_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void CustomPrintDocumentViewer_Loaded(object sender, RoutedEventArgs e)
    {
        var solvonexViewer = sender as System.Windows.Controls.DocumentViewer;
        Viewer = solvonexViewer;
        // Viewer is assigned only here, so DirectPrint does nothing before the viewer has loaded.
        // FitToMaxPagesAcross(2) zooms so that at most two pages fit side by side.
        solvonexViewer?.FitToMaxPagesAcross(2);
    }

    private void DirectPrint_Click(object sender, RoutedEventArgs e) => DirectPrint();

    private void Close()
    {
        var eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
        eventAggregator.GetEvent<PubSubEvent<ICloseUserDialogEvent>>().Publish(new CloseUserDialogEvent());
    }

    private void DirectPrint()
    {
        // Without a loaded viewer there is no print and the dialog stays open.
        if (Viewer != null)
        {
            try
            {
                // An XPS document writer on the local default queue prints the viewer's document
                // page by page through its paginator.
                var printer = PrintQueue.CreateXpsDocumentWriter(LocalPrintServer.GetDefaultPrintQueue());
                var paginator = Viewer.Document.DocumentPaginator;
                printer.Write(paginator);
            }
            catch (Exception ex)
            {
                var logger = ServiceLocator.Current.GetInstance<Microsoft.Extensions.Logging.ILogger>();
                logger.LogError(ex, "[DirectPrint] print failed");

                // Print errors are logged and shown to the user instead of being rethrown.
                MessageBox.Show("Es ist ein Fehler beim Drucken aufgetreten!", "Druckfehler", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // The dialog closes after both a successful and a failed print.
                Close();
            }
        }
    }

    public bool IsNavigationTarget(NavigationContext navigationContext) => true;

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        // A missing parameter gives null, which TryParse rejects. Text such as "true" or "True"
        // parses, so only a true value starts printing.
        if (navigationContext.Parameters != null &&
            bool.TryParse((navigationContext.Parameters["fastPrint"])?.ToString(), out var fasPrint) &&
            fasPrint)
        {
            // DirectPrint needs Viewer, which only the viewer's Loaded handler sets; if it is
            // still null at this point, nothing is printed.
            Dispatcher.Invoke(DirectPrint, System.Windows.Threading.DispatcherPriority.Render);
        }
    }
}
