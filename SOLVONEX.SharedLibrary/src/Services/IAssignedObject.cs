/*
 * One user-to-object assignment with its company and relation type.
 */
namespace SOLVONEX.SharedLibrary.Services;

public interface IAssignedObject
{
    int C_CompanyID { get; }

    int C_ObjectID { get; }

    short TY_U_ObjectRelationTypeID { get; }

    int U_UserID { get; }
}
