using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Modules.Scheduling.Helper;

namespace SOLVONEX.UI.Views.Modules.Scheduling;
