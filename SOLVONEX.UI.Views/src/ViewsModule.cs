namespace SOLVONEX.UI.Views;

/// <summary>
/// Anchor of the views assembly: App scans typeof(ViewsModule).Assembly for [RegisterDependency].
/// </summary>
public class ViewsModule
{
}
