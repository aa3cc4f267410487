/*
 * Lists token actions under the fixed numbers 0, 1 and 2.
 */
namespace SOLVONEX.SharedLibrary.Helper;

public enum TokenType
{
    Created = 0,
    Updated = 1,
    Approved = 2
}
