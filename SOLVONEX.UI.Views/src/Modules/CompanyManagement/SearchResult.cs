/*
 * Holds the IDs of the matching companies, federal states and objects for one search, plus a flag
 * that marks a blank search.
 */
using System.Collections.Generic;

namespace SOLVONEX.UI.Views.Modules.CompanyManagement
{
    public class SearchResult
    {
        public HashSet<int> MatchingCompanies { get; } = [];
        public HashSet<int> MatchingFederalStates { get; } = [];
        public HashSet<int> MatchingObjects { get; } = [];

        public required bool NoSearchText
        {
            get; init;
        }
    }
}
