using System.IO.Packaging;
using System.Windows.Xps.Packaging;
using DevExpress.Utils;
using DevExpress.Xpf.Data;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.Modules.DataModel.Types;
using SOLVONEX.SharedLibrary;
using SOLVONEX.SharedLibrary.Constants;
using SOLVONEX.SharedLibrary.Printing;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.SharedLibrary.Types;
using SOLVONEX.UI.Views.Modules.Employees.Items;
using SOLVONEX.UI.Views.Modules.ObjectOverview.Print.YearOverview;
using SOLVONEX.UI.Views.Modules.YearOverviewWeekHours.Print.Summary;

namespace SOLVONEX.UI.Views.Modules.YearOverviewWeekHours.Print.Model;
