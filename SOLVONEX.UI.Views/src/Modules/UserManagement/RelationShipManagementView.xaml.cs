/*
 * Code-behind for the relationship management view; it only loads the layout defined in XAML.
 */
using System.Windows.Controls;

namespace SOLVONEX.UI.Views.Modules.UserManagement
{
    public partial class RelationShipManagementView : UserControl
    {
        #region Constructors

        public RelationShipManagementView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
