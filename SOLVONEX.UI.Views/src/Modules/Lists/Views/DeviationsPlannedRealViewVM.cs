/*
 * Shows, per company and object, summed deviation, substitute and additional hours and an approval
 * flag for the selected month, read with one grouped SQL query. ReloadObjects runs the query
 * through the data service's async operation and keeps only objects the parent's filter allows.
 * Its completion callback then replaces the Deviations rows in cost-unit, then name, order. The
 * search text filters the shown rows without reloading.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using Microsoft.Data.SqlClient;
using System.Windows.Data;
using DevExpress.Mvvm;
using SOLVONEX.UI.Views.Modules.Lists.Helper;
using SOLVONEX.UI.Views.Modules.Lists.Views.DeviationsPlannedReal.Items;
using SOLVONEX.SharedLibrary;
using SOLVONEX.SharedLibrary.Extensions;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;

namespace SOLVONEX.UI.Views.Modules.Lists.Views;
public class DeviationsPlannedRealViewVM : ListViewTypeVMBase
{
    #region Variables

    private string _searchText;

    #endregion
    #region Properties

    public IConfigService ConfigService { get; private set; }
    public ObservableCollection<DeviationItem> Deviations { get; private set; }
    public string SearchText
    {
        get => _searchText;
        set
        {
            _searchText = value;
            OnSearchTextChanged();
            RaisePropertyChanged(nameof(SearchText));
        }
    }

    #endregion
    #region Initialize

    public DeviationsPlannedRealViewVM(ListsViewVM parent)
        : base(parent)
    {
    }
    protected override void Initialize()
    {
        ConfigService = ServiceLocator.Current.GetInstance<IConfigService>();
        Deviations = new ObservableCollection<DeviationItem>();
    }

    #endregion
    #region Methods

    void LoadData()
    {
        // ReloadObjects repeats this check, so the month and division-manager handlers are skipped
        // too while the view is hidden.
        if (IsSelected == false)
        {
            return;
        }
        ReloadObjects();
    }
    protected virtual void OnSearchTextChanged()
    {
        if (string.IsNullOrWhiteSpace(SearchText))
        {
            CollectionViewSource.GetDefaultView(Deviations).Filter = null;
            return;
        }
        var st = SearchText.ToLower().Trim();
        // Numbers are compared as text, so "12" matches cost unit 4123; names are compared in
        // lower case.
        CollectionViewSource.GetDefaultView(Deviations).Filter = item
            => (((DeviationItem)item).Name.ToLower().Contains(st)
                || ((DeviationItem)item).CostUnit.ToString().Contains(st)
                || ((DeviationItem)item).CompanyName.ToString().ToLower().Contains(st)
                || ((DeviationItem)item).CompanyNumber.ToString().Contains(st));
    }
    public override void OnSelected()
    {
        LoadData();
    }
    protected override void OnSelectedDevisionManagerChanged()
    {
        ReloadObjects();
    }
    protected override void OnSelectedMonthChanged()
    {
        ReloadObjects();
    }
    void ReloadObjects()
    {
        // On an early return the previous rows stay as they are.
        if (IsSelected == false || MonthSelectorVM.IsMonthSelected == false || DevisionManagerSelectorVM.IsDevisionManagerSelected == false)
            return;
        // Read before the operation starts, so the query uses the values current at the time of
        // the call.
        var year = MonthSelectorVM.SelectedYear;
        var month = MonthSelectorVM.SelectedMonth.Month;
        Parent.DataService.ExecuteAsyncOperation(ds =>
        {
            var result = new List<DeviationItem>();
            using var conn = new SqlConnection(ConfigService.ConnectionString);
            conn.Open();
            using var cmd = conn.CreateCommand();
            // Sums per company and active object over the month's day schedules. HoursDeviation
            // takes HoursTarget where the deviation id is set and is neither 8 nor 9. The two
            // substitute sums take SubstituteAddition where that id is null, 8 or 9, split by
            // whether SubstituteReason contains "VT"; a NULL reason fits neither test and counts
            // in neither sum. AllApproved is the minimum of a per-row flag: flags 1, 0, 1 give 0,
            // so one row updated after its approval, or updated and never approved, makes the
            // object false.
            cmd.CommandText = @"
SELECT
	c.C_CompanyID,
	c.CompanyName,
	c.CompanyNumber,
	o.C_ObjectID,
	o.CostUnit,
	o.Name,
	SUM(CASE
		WHEN ds.HoursTarget IS NOT NULL AND ds.TY_S_HoursRealDeviationID IS NOT NULL AND ds.TY_S_HoursRealDeviationID NOT IN (8, 9) THEN ds.HoursTarget ELSE 0
	END) AS HoursDeviation,
	SUM(CASE
		WHEN ds.SubstituteAddition IS NOT NULL AND (ds.TY_S_HoursRealDeviationID IS NULL OR ds.TY_S_HoursRealDeviationID IN (8, 9)) AND ds.SubstituteReason LIKE '%VT%' THEN ds.SubstituteAddition ELSE 0
	END) AS HoursSubstituted,
	SUM(CASE
		WHEN ds.SubstituteAddition IS NOT NULL AND (ds.TY_S_HoursRealDeviationID IS NULL OR ds.TY_S_HoursRealDeviationID IN (8, 9)) AND ds.SubstituteReason NOT LIKE '%VT%' THEN ds.SubstituteAddition ELSE 0
	END) AS HoursAdditional,
	CAST(MIN(CASE
		WHEN ds.H_LastUpdate IS NOT NULL AND (ds.H_ApprovalDate IS NULL OR ds.H_ApprovalDate < ds.H_LastUpdate) THEN 0 ELSE 1
	END) AS bit) AS AllApproved
FROM dbo.S_DaySchedules ds
LEFT OUTER JOIN dbo.TY_S_HoursRealDeviations hrd
	ON ds.TY_S_HoursRealDeviationID = hrd.TY_S_HoursRealDeviationID
INNER JOIN dbo.S_ZoneSchedules zs
	ON ds.S_ZoneScheduleID = zs.S_ZoneScheduleID
INNER JOIN dbo.S_MonthSchedules ms
	ON ms.S_MonthScheduleID = zs.S_MonthScheduleID
	AND ms.Year = @Year AND ms.Month = @Month
INNER JOIN dbo.C_Objects o
	ON o.C_ObjectID = ms.C_ObjectID AND o.IsActive = 1
INNER JOIN dbo.C_Companies c
	ON c.C_CompanyID = o.C_CompanyID

GROUP BY	c.C_CompanyID,
			c.CompanyName,
			c.CompanyNumber,
			o.C_ObjectID,
			o.CostUnit,
			o.Name";
            cmd.Parameters.AddWithValue("@Month", month);
            cmd.Parameters.AddWithValue("@Year", year);
            using var reader = cmd.ExecuteReader();
            // The object filter is applied per row after the query, not in SQL.
            var validItems = Parent.GetFilteredObjects();
            while (reader.Read())
            {
                // Ordinals follow the SELECT column order, so any change to the query's columns
                // must be matched here.
                var cObjectId = reader.GetField<int>(3);
                if (!validItems.Contains(cObjectId))
                    continue;
                // Hours are rounded to two decimals with halves away from zero: 7.125 becomes
                // 7.13, not 7.12.
                var item = new DeviationItem(this)
                {
                    C_CompanyID = reader.GetField<int>(0),
                    CompanyName = reader.GetField<string>(1),
                    CompanyNumber = reader.GetField<int>(2),
                    C_ObjectID = cObjectId,
                    CostUnit = reader.GetField<int>(4),
                    Name = reader.GetField<string>(5),
                    HoursDeviation = Math.Round(reader.GetField<double>(6), 2, MidpointRounding.AwayFromZero),
                    HoursSubstituted = Math.Round(reader.GetField<double>(7), 2, MidpointRounding.AwayFromZero),
                    HoursAdditional = Math.Round(reader.GetField<double>(8), 2, MidpointRounding.AwayFromZero),
                    AllApproved = reader.GetField<bool>(9),
                };
                result.Add(item);
            }
            return result;
        }, result =>
        {
            // An empty result leaves the collection cleared.
            Deviations.Clear();
            if (result.Result.Any())
            {
                foreach (var ritem in result.Result.OrderBy(x => x.CostUnit).ThenBy(x => x.Name).ToList())
                {
                    Deviations.Add(ritem);
                }
            }
        }, true, "Laden der Abweichungen", "SOLVONEX.UI.Views.Modules.Lists.Views.DeviationsPlannedRealViewVM.ReloadObjects()"
        );
    }

    #endregion
}
