/*
 * Contract for items that track edits and can accept, reject or escalate them.
 */
namespace SOLVONEX.UI.Views.Modules.CompanyManagement;

public interface IModifiableCompanyItem
{
    bool AcceptChanges();

    void EscalateChanges();

    bool HasChanges();

    void RejectChanges();
}
