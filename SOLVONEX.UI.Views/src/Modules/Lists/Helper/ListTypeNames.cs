/*
 * Holds the string keys naming each list view as constants, so callers share one spelling instead
 * of repeating literals. Each value is the PascalCase view name ending in View.
 */
namespace SOLVONEX.UI.Views.Modules.Lists.Helper;

public static class ListTypeNames
{
    public const string DEVIATIONS_PLANNED_REAL_VIEW = "DeviationsPlannedRealView";
    public const string DEVISION_MANAGER_NOTICES_VIEW = "DevisionManagerNoticesView";
    public const string DOUBLE_EMPLOYEES_VIEW = "DoubleEmployeesView";
    public const string DOUBLE_OBJECTS_VIEW = "DoubleObjectsView";
    public const string FLAT_CHARGE_EVALUATION_VIEW = "FlatChargeEvaluationView";
    public const string FACTOR_LIST_EVALUATION_VIEW = "FactorListEvaluationView";
    public const string CHECK_MAX_WORK_TIMES_VIEW = "CheckMaxWorkTimesView";
    public const string CHECK_REST_TIMES_VIEW = "CheckRestTimesView";
    public const string LOCKED_OBJECTS_VIEW = "LockedObjectsView";
    public const string MASS_MONTH_APPLY_VIEW = "MassMonthApplyView";
    public const string NEW_EMPLOYEES_VIEW = "NewEmployeesView";
    public const string UNAPPROVED_ITEMS_VIEW = "UnapprovedItemsView";
    public const string UNCHECKED_NOTICES_VIEW = "UncheckedNoticesView";
    /// <summary>
    /// Unlike the others, this constant's name omits the VIEW suffix, yet its value still ends in
    /// View.
    /// </summary>
    public const string LEAVE_APPLY_TURN_OF_THE_YEAR = "LeaveApplyTurnOfTheYearView";
    public const string EXPORT_EMPLOYEES_WITHOUT_WORK_OR_DEVIATIONS_VIEW = "ExportEmployeesWithoutWorkOrDeviationsView";
    public const string EXPORT_COST_UNIT_ZERO_CHECK_VIEW = "ExportCostUnitZeroCheckView";
}
