/*
 * Code-behind for the unapproved-items list view, registered through the dependency attribute
 * under the view name "UnapprovedItemsView".
 */
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.UI.Views.Modules.Lists.Views.UnapprovedItems;
using System.Windows;

namespace SOLVONEX.UI.Views.Modules.Lists.Views
{
	[RegisterDependency(ViewName = "UnapprovedItemsView")]
	public partial class UnapprovedItemsView
	{
		public UnapprovedItemsView()
		{
			InitializeComponent();
		}
	}
}
