/*
 * Code-behind for a view registered with singleton reuse under its class name; its constructor
 * does nothing beyond loading the XAML.
 */
using Microsoft.Data.SqlClient;
using SOLVONEX.UI.Views.Modules.Lists.Views;
using SOLVONEX.SharedLibrary;
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Extensions;

namespace SOLVONEX.UI.Views.Modules.Lists.Views;
[RegisterDependency(null, DependencyReuse.Singleton, null, ViewName = nameof(DevisionManagerNoticesView))]
public partial class DevisionManagerNoticesView
{
	public DevisionManagerNoticesView()
	{
		// Builds the content defined in the view's XAML markup into this instance.
		InitializeComponent ( ) ;
	}
}
