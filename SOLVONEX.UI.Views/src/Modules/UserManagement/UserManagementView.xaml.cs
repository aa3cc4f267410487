using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Regions;

namespace SOLVONEX.UI.Views.Modules.UserManagement
{
    /// <summary>
    /// Interaktionslogik für UserManagementView.xaml
    /// </summary>
    [RegisterDependency(ViewName = ModuleViews.USER_MANAGEMENT)]
    public partial class UserManagementView : UserControl
    {
        private readonly UserManagementViewVM _viewModel;

        public UserManagementView(UserManagementViewVM viewModel)
        {
            DataContext = _viewModel = viewModel;
            InitializeComponent();
            _viewModel.PropertyChanged += ViewModel_PropertyChanged;
            ApplyFilter();
        }

        /// <summary>
        /// The list is loaded and filtered after the view is built; both swap the filter in anew.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(UserManagementViewVM.FilterString) || e.PropertyName == nameof(UserManagementViewVM.Users))
                ApplyFilter();
        }

        /// <summary>
        /// The VM's FilterString is a grid criterion on UserAccessTypeName; the list here shows the
        /// users whose access type is the one the selected filter names (all while it is null).
        /// </summary>
        private void ApplyFilter()
        {
            var accessType = _viewModel.FilterString == null ? null : _viewModel.SelectedAccessTypeFilter?.AccessType;
            CollectionViewSource.GetDefaultView(_viewModel.Users).Filter = accessType == null
                ? null
                : item => ((UserItem)item).UserAccessTypeName == accessType.Name;
        }
    }
}
