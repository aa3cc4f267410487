/*
 * Code-behind for the unchecked-notices view, registered through the dependency attribute under
 * the view name "UncheckedNoticesView".
 */
using System.Windows;
using System.Windows.Controls;
using SOLVONEX.SharedLibrary.DependencyInjection;

namespace SOLVONEX.UI.Views.Modules.Lists.Views
{
	[RegisterDependency(ViewName = "UncheckedNoticesView")]
	public partial class UncheckedNoticesView
	{
		public UncheckedNoticesView()
		{
			InitializeComponent();
		}
	}
}
