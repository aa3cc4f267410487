/*
 * Lets a child tree item reach its owner's companies, keyed by company ID, and the data service;
 * ObjectSelectorVM implements it.
 */
using System.Collections.Generic;

namespace SOLVONEX.UI.Views.Common.Views;

using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Services;

public interface IFederalStateParent
{
    public Dictionary<int, C_Companies> AssignedCompanies { get; }

    public IDataService DataService { get; }
}
