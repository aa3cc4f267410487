/*
 * Read-only pairing of an employee ID with a user ID, built from one data record row.
 */
using SOLVONEX.SharedLibrary.Services;
using System.Data;
using System.Diagnostics;

namespace SOLVONEX.Modules.DataLayer.QueryRepositories.Results
{
	[DebuggerDisplay ("AssignedEmployee: E_EmployeeID={E_EmployeeID}, U_UserID={U_UserID}")]
	public class AssignedEmployee : IAssignedEmployee
	{
		public int E_EmployeeID { get; private set; }
		public int U_UserID { get; private set; }

		/// <summary>
		/// Reads column 0 as the employee ID and column 1 as the user ID, so the query must return
		/// both as Int32 in this order.
		/// </summary>
		public static IAssignedEmployee FromDB (IDataRecord record) {
			return new AssignedEmployee() {
				E_EmployeeID = record.GetInt32(0),
				U_UserID = record.GetInt32(1)
			};
		}
	}
}
