/*
 * Defines a user control registered under its own class name, plus a view model that rebuilds two
 * bound collections from the employee repository each time its list is selected. The first
 * collection holds active employees that are not yet approved, each wrapped as an EmployeeItem
 * linked back to the view model. The second holds active approved employees wrapped as
 * DuplicateItems. LoadData depends on Initialize having created both collections first, because
 * calling Clear on a null collection would throw.
 */
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.UI.Views.Modules.Lists.Views.NewEmployees.Items;
using Prism.Mvvm;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;

namespace SOLVONEX.UI.Views.Modules.Lists.Views
{
	/// <summary>
	/// Shown in the lists' display region, whose data context is the selected list's view model.
	/// </summary>
	[RegisterDependency(ViewName = nameof(NewEmployeesView))]
	public partial class NewEmployeesView : System.Windows.Controls.UserControl
	{
		public NewEmployeesView()
		{
			InitializeComponent();
		}
	}

	public class NewEmployeesViewVM : Helper.ListViewTypeVMBase
	{
		public NewEmployeesViewVM(ListsViewVM parent) : base(parent)
		{
		}
		
		public ObservableCollection<DuplicateItem> DuplicateItems { get; set; }
		
		public ObservableCollection<EmployeeItem> UnapprovedEmployees { get; set; }
		
		protected override void Initialize()
		{
			UnapprovedEmployees = new ObservableCollection<EmployeeItem>();

			DuplicateItems = new ObservableCollection<DuplicateItem>();
			// The default view sorts duplicates by DisplayName, so the order on screen can differ
			// from the last-name, first-name order in which LoadData adds them.
			CollectionViewSource.GetDefaultView(DuplicateItems).SortDescriptions.Add(new SortDescription("DisplayName", ListSortDirection.Ascending));
		}

		private void LoadData()
		{
			UnapprovedEmployees.Clear();
			// Ordering by LastName and then FirstName puts, for example, "Berg, Anna" before
			// "Berg, Tom" and both before "Klein, Eva".
			foreach (var x in Parent.DataService.DataRepository.E_Employees.Values.Where(_ => _.IsApproved == false && _.IsActive == true).OrderBy(_ => _.LastName).ThenBy(_ => _.FirstName))
			{
				UnapprovedEmployees.Add(new EmployeeItem(this, x));
			}

			DuplicateItems.Clear();
			// An inactive employee appears in neither collection, whether or not it is approved.
			foreach (var x in Parent.DataService.DataRepository.E_Employees.Values.Where(_ => _.IsApproved == true && _.IsActive == true).OrderBy(_ => _.LastName).ThenBy(_ => _.FirstName))
			{
				DuplicateItems.Add(new DuplicateItem(x));
			}

		}
		
		public override void OnSelected()
		{
			LoadData();
		}
	}
}
