/*
 * Loads all user relations with one stored procedure call, run as an asynchronous operation of the
 * data service, then hands the filled result to the caller's callback.
 */
using SOLVONEX.Modules.DataLayer.Common;
using SOLVONEX.Modules.DataLayer.QueryRepositories.Results;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Extensions;
using SOLVONEX.SharedLibrary.Services;
using Microsoft.EntityFrameworkCore;
using System;

namespace SOLVONEX.Modules.DataLayer.QueryRepositories
{
	public class UserManagementRepository : QueryRepositoryBase, IUserManagementRepository
	{
		public UserManagementRepository (IDataService parent) : base(parent) { }

		public void LoadUserRelations (Action<IUserManagementDataResult> completedAction) {
			// The first delegate runs the query and returns the result; the second receives the
			// finished operation and passes its Result on.
			Parent.ExecuteAsyncOperation(
			   dataService => {
				   var newResult = new UserManagementDataResult();

				   // The procedure is called on the stored connection string, and its result is
				   // written into newResult from inside the reader callback.
				   dataService.Context.ExecuteAndMaterializeStoredProcedure(
				   Parent.ConnectionString,
				   "[dbo].[GetUserRelations]",
				   (ctx, reader) => {
					   // The three lists are read one after another from the same reader, so their
					   // order here must match the order of the result sets the procedure returns.
					   newResult.U_EmployeeRelations = ctx.TranslateToList<U_EmployeeRelations>(reader, x => (x.U_UserID, x.E_EmployeeID));
					   newResult.U_ObjectRelations = ctx.TranslateToList<U_ObjectRelations>(reader, x => (x.U_UserID, x.C_ObjectID, x.TY_U_ObjectRelationTypeID));
					   newResult.U_SupervisorRelations = ctx.TranslateToList<U_SupervisorRelations>(reader, x => (x.Parent_UserID, x.Child_UserID));
				   },
				   null);

				   return newResult;
			   },
			   result => {
				   // Only the result object reaches the caller, so completedAction must not be
				   // null.
				   completedAction(result.Result);
			   },
			   true,
			   "Lade Benutzer-Beziehungen...",
			   "SOLVONEX.Modules.DataLayer.QueryRepositories.UserManagementRepository.LoadUserRelations()"
			);
		}
	}
}
