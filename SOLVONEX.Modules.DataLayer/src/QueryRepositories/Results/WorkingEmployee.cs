using SOLVONEX.SharedLibrary.Services;
using System.Diagnostics;

namespace SOLVONEX.Modules.DataLayer.QueryRepositories.Results
{
	/// <summary>
	/// Init-only properties, so a result keeps its values once it has been built.
	/// </summary>
	[DebuggerDisplay ("WorkingEmployee: C_CompanyID={C_CompanyID}, C_ObjectID={C_ObjectID}, E_EmployeeID={E_EmployeeID}")]
	public class WorkingEmployee : IWorkingEmployee
	{
		public int C_CompanyID { get; init; }
		public int C_ObjectID { get; init; }
		public int E_EmployeeID { get; init; }
	}
}
