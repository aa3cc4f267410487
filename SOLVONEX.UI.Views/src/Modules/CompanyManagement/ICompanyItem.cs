/*
 * Gives company management tree items a display name, selection flag and item level.
 */
namespace SOLVONEX.UI.Views.Modules.CompanyManagement;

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
