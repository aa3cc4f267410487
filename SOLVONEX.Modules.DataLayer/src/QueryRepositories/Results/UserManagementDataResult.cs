/*
 * Holds the three relation lists filled by the user-relations load: user to employee, user to
 * object, and supervisor parent to child user, each null until filled.
 */
using System.Collections.Generic;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Services;

namespace SOLVONEX.Modules.DataLayer.QueryRepositories.Results
{
	public class UserManagementDataResult : IUserManagementDataResult
	{
		public IList<U_EmployeeRelations> U_EmployeeRelations { get; set; }
		public IList<U_ObjectRelations> U_ObjectRelations { get; set; }
		public IList<U_SupervisorRelations> U_SupervisorRelations { get; set; }

		public UserManagementDataResult () { }
	}
}
