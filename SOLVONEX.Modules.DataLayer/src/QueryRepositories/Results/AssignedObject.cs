/*
 * Read-only record linking an object, its company and a user through a relation type, built from
 * one data record row.
 */
using SOLVONEX.SharedLibrary.Services;
using System.Data;
using System.Diagnostics;

namespace SOLVONEX.Modules.DataLayer.QueryRepositories.Results
{
	[DebuggerDisplay ("AssignedObject: C_ObjectID={C_ObjectID}, C_CompanyID={C_CompanyID}, U_UserID={U_UserID}, TY_U_ObjectRelationTypeID={TY_U_ObjectRelationTypeID}")]
	public class AssignedObject : IAssignedObject
	{
		public int C_CompanyID { get; private set; }
		public int C_ObjectID { get; private set; }
		public short TY_U_ObjectRelationTypeID { get; private set; }
		public int U_UserID { get; private set; }

		/// <summary>
		/// The column order is fixed: 0 object ID, 1 company ID, 2 user ID, 3 relation type as
		/// Int16, so the query must return them in this order and with these types.
		/// </summary>
		public static IAssignedObject FromDB (IDataRecord record) {
			return new AssignedObject() {
				C_ObjectID = record.GetInt32(0),
				C_CompanyID = record.GetInt32(1),
				U_UserID = record.GetInt32(2),
				TY_U_ObjectRelationTypeID = record.GetInt16(3)
			};
		}
	}
}
