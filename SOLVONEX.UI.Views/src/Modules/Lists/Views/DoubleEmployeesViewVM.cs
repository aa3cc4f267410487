/*
 * Joins the lists module as a list view type bound to its parent ListsViewVM; selecting and
 * initializing it both do nothing, so it loads no data.
 */
using SOLVONEX.UI.Views.Modules.Lists.Helper;

namespace SOLVONEX.UI.Views.Modules.Lists.Views
{
	public class DoubleEmployeesViewVM : ListViewTypeVMBase
	{
		#region Public Constructors

		public DoubleEmployeesViewVM(ListsViewVM parent) : base(parent)
		{
		}

		#endregion Public Constructors

		#region Public Methods

		public override void OnSelected()
		{
		}

		#endregion Public Methods

		#region Protected Methods

		protected override void Initialize()
		{
		}

		#endregion Protected Methods
	}
}
