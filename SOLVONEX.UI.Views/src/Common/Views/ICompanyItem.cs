/*
 * Gives company tree items a display name, a settable selection flag and one of four item levels.
 */
namespace SOLVONEX.UI.Views.Common.Views;

public enum CompanyItemTypes
{
    FederalState,
    Company,
    Object,
    WorkZone
}

public interface ICompanyItem
{
    string DisplayName { get; }
    bool IsSelected { get; set; }
    CompanyItemTypes ItemType { get; }
}
