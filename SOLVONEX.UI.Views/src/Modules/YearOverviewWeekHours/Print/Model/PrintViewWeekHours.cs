using System.IO.Packaging;
using System.Windows.Xps.Packaging;
using DevExpress.Utils;
using DevExpress.Xpf.Data;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary;
using SOLVONEX.SharedLibrary.Constants;
using SOLVONEX.SharedLibrary.Services;

namespace SOLVONEX.UI.Views.Modules.YearOverviewWeekHours.Print.Model;
