/*
 * Code-behind for the report view, plus the view model for one printed page: header texts, the
 * page's event rows and its position within the page run.
 */
using SOLVONEX.UI.Views.Modules.ReportingV2.Items;
using Prism.Common;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace SOLVONEX.UI.Views.Modules.ReportingV2
{
    /// <summary>
    /// Interaction logic for ResultView.xaml
    /// </summary>
    public partial class ResultView : UserControl
    {
        public ResultView()
        {
            InitializeComponent();
        }
    }
}

namespace SOLVONEX.UI.Views.Modules.ReportingV2
{
    /// <summary>
    /// One report page; Calculate fills the header once per employee or empty zone and copies it
    /// onto each page.
    /// </summary>
    public class ResultViewModel : Prism.Mvvm.BindableBase
    {
        public ResultViewModel()
        {
            Events = new List<EventRow>();
        }

        public string CompanyName { get; set; }
        public string CostUnit { get; set; }
        public List<EventRow> Events { get; set; }
        public string IsKeyObject { get; set; }
        public string ObjectName { get; set; }
        public string EmployeeName { get; set; }
        public string EmployeeNumber { get; set; }
        public string Month { get; set; }
        public int Page { get; set; }
        public int PageCount { get; set; }

        public int TotalPage { get; set; }
        /// <summary>
        /// Text such as "2/3" built from Page and PageCount.
        /// </summary>
        public string Pages
        {
            get
            {
                return string.Format("{0}/{1}", Page, PageCount);
            }
        }

        /// <summary>
        /// Copies only the header texts. The copy starts with an empty Events list from the
        /// constructor and with Page and PageCount at 0, which Calculate then sets.
        /// </summary>
        public ResultViewModel Clone()
        {
            return new ResultViewModel()
            {
                CompanyName = this.CompanyName,
                CostUnit = this.CostUnit,
                EmployeeName = this.EmployeeName,
                EmployeeNumber = this.EmployeeNumber,
                IsKeyObject = this.IsKeyObject,
                Month = this.Month,
                ObjectName = this.ObjectName,
            };
        }
    }
}
