/*
 * Selector entry pairing an optional manager with an optional company number and name, plus the
 * set of company IDs the entry covers. The display text is built once in the constructor, so code
 * that later changes DevisionManager must call SetDisplayName again.
 */
namespace SOLVONEX.UI.Views.Common.Views;

using SOLVONEX.Modules.DataModel;
using Prism.Mvvm;

public class DevisionManagerItem : BindableBase
{
    public DevisionManagerItem(U_Users devisionManager, int? companyId, int? companyNumber, string companyName)
    {
        DevisionManager = devisionManager;

        Companies = [];
        if (companyId.HasValue)
        {
            Companies.Add(companyId.Value);
        }

        CompanyName = companyName;
        CompanyNumber = companyNumber;

        SetDisplayName();
    }

    public HashSet<int> Companies { get; }

    public string CompanyName { get; }

    public int? CompanyNumber { get; }

    public U_Users DevisionManager { get; set; }

    public string DisplayName { get; set; }

    /// <summary>
    /// For company 12 named North and manager Doe, Jane the text is "12 North | Doe, Jane"; with no
    /// manager it ends in "| ALLE", and with neither number nor manager it is just "ALLE".
    /// </summary>
    public void SetDisplayName()
    {
        if (DevisionManager is not null)
        {
            if (CompanyNumber.HasValue)
            {
                DisplayName = $"{CompanyNumber} {CompanyName} | {DevisionManager.LastName}, {DevisionManager.FirstName}";
            }
            else
            {
                DisplayName = $"{DevisionManager.LastName}, {DevisionManager.FirstName}";
            }
        }
        else
        {
            if (CompanyNumber.HasValue)
            {
                DisplayName = $"{CompanyNumber} {CompanyName} | ALLE";
            }
            else
            {
                DisplayName = $"ALLE";
            }
        }
    }
}
