/*
 * Settable implementation of IAssignedObject carrying company, object, relation type and user IDs,
 * with no behavior.
 */
namespace SOLVONEX.UI.Views.Common.Views;

using SOLVONEX.SharedLibrary.Services;

public class AssignedMockObject : IAssignedObject
{
    public int C_CompanyID { get; set; }
    public int C_ObjectID { get; set; }
    public short TY_U_ObjectRelationTypeID { get; set; }
    public int U_UserID { get; set; }
}
