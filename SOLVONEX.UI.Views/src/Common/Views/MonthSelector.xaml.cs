/*
 * Code-behind for a month picker control that only adds a ShowMonth dependency property for XAML
 * to bind to.
 */
using System.Windows;
using System.Windows.Controls;

namespace SOLVONEX.UI.Views.Common.Views
{
    /// <summary>
    /// Interaction logic for MonthSelector.xaml
    /// </summary>
    public partial class MonthSelector : UserControl
    {
        public MonthSelector()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to true when nothing sets or binds the property.
        /// </summary>
        public static readonly DependencyProperty ShowMonthProperty =
            DependencyProperty.Register("ShowMonth", typeof(bool), typeof(MonthSelector), new PropertyMetadata(true));

        public bool ShowMonth
        {
            get { return (bool)GetValue(ShowMonthProperty); }
            set { SetValue(ShowMonthProperty, value); }
        }
    }
}
