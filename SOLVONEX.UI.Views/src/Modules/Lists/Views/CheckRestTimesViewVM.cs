/*
 * Lists the employees working in the selected month, narrowed by the division-manager selector and
 * searchable by name. Changes to selection, month, year, division manager and the print option all
 * go through LoadData. LoadData fetches the month's working employees and then builds sorted
 * EmployeeItem rows. Each row then loads its own data one after another, in a chain tagged with a
 * batch id so that a newer reload stops an older chain.
 */
using System ;
using System.Collections.Generic ;
using System.Collections.ObjectModel ;
using System.Linq ;
using System.Windows.Data ;
using DevExpress.Mvvm ;
using SOLVONEX.UI.Views.Modules.Lists.Helper ;
using SOLVONEX.UI.Views.Modules.Lists.Views.CheckRestTimes.Items ;
using SOLVONEX.SharedLibrary ;
using SOLVONEX.SharedLibrary.DependencyInjection ;
using SOLVONEX.SharedLibrary.Extensions ;
using SOLVONEX.SharedLibrary.Helper ;
using SOLVONEX.SharedLibrary.LegacyServiceLocation ;
using SOLVONEX.SharedLibrary.Services ;

namespace SOLVONEX.UI.Views.Modules.Lists.Views ; 
public class CheckRestTimesViewVM : ListViewTypeVMBase 
{
    private bool _printEmptyEmployees ; 
    private string _searchText ;

    public CheckRestTimesViewVM ( ListsViewVM parent )
            : base ( parent )
    {
    }

    public IList < IWorkingEmployee > WorkingEmployees { get ; private set ; }

    public IConfigService ConfigService { get ; set ; } 
    /// <summary>
    /// Id of the newest load chain; replacing it in ReloadEmployees makes any older chain stop at
    /// its next step.
    /// </summary>
    public Guid CurrentBatch { get ; private set ; }
    public IDataService DataService => Parent.DataService ;

    public ObservableCollection < EmployeeItem > CheckRestTimeEmployees { get ; set ; }

    public bool PrintEmptyEmployees 
    {
        get => _printEmptyEmployees ; 
        // There is no equality check, so every assignment reloads, even one to the same value, and
        // the reload starts before the change notification is raised.
        set 
        {
            _printEmptyEmployees = value ; 
            OnPrintEmptyEmployeesChanged ( ) ; 
            RaisePropertyChanged ( nameof ( PrintEmptyEmployees ) ) ; 
        }
    }
    
    public string SearchText 
    {
        get => _searchText ;
        set 
        {
            _searchText = value ;
            OnSearchTextChanged ( ) ;
            RaisePropertyChanged ( nameof ( SearchText ) ) ;
        }
    }

    protected override void Initialize ( )
    {
        CheckRestTimeEmployees = new ObservableCollection < EmployeeItem > ( ) ;
        ConfigService = ServiceLocator.Current.GetInstance < IConfigService > ( ) ;
    }

    void LoadAssignableEmployees ( Action completedAction )
    {
        // With year 0 or no month chosen, no query is made; the list becomes empty and the
        // continuation still runs at once.
        if ( MonthSelectorVM.SelectedYear == 0 || MonthSelectorVM.SelectedMonth is null )
        {
            WorkingEmployees = [ ] ; 
            completedAction? .Invoke ( ) ;
            return ;
        }
        // WorkingEmployees is set only inside this callback, so the continuation is invoked after
        // it, never before.
        DataService.SchedulingRepository.GetWorkingEmployeesInMonth ( MonthSelectorVM.SelectedYear , MonthSelectorVM.SelectedMonth .Month , res =>
        {
            WorkingEmployees = res ; 
            completedAction? .Invoke ( ) ;
        } ) ;
    }

    void LoadData ( )
    {
        // Nothing loads while this list view is hidden; OnSelected calls this again once it is
        // shown.
        if ( IsSelected is false )
        {
            return ;
        }
        LoadAssignableEmployees ( ReloadEmployees ) ;
    }

    void LoadEmployeeData ( Guid batchId , IList < EmployeeItem > toBeLoaded )
    {
        // Ends the chain when a newer batch has started, when the parent no longer shows this view
        // model, or when the parent is inactive.
        if ( batchId != CurrentBatch || ReferenceEquals ( Parent .SelectedListTypeItem ?.ViewModel , this ) is false || Parent .IsActive is false )
            return ;
        // Takes the head of the private list and loads it with a callback that recurses on the
        // rest, so items A, B, C load strictly in turn; on an empty list the head is null and the
        // chain ends.
        var currentItem = toBeLoaded .FirstOrDefault ( ) ;
        toBeLoaded .Remove ( currentItem ) ;
        currentItem ?.LoadData ( ( ) => LoadEmployeeData ( batchId , toBeLoaded ) ) ;
    }

    private void OnPrintEmptyEmployeesChanged()
    {
        LoadData ( ) ;
    }

    protected virtual void OnSearchTextChanged()
    {
        // Blank or whitespace text removes the filter so every row shows again.
        if ( string.IsNullOrWhiteSpace ( SearchText ) )
        {
            CollectionViewSource .GetDefaultView(CheckRestTimeEmployees).Filter = null;
            return;
        }
        // Only the search text is trimmed; the match is a lower-case substring test, so " AB "
        // becomes "ab" and matches any name containing it anywhere.
        var st = SearchText .ToLower ( ) .Trim ( ) ;
        CollectionViewSource .GetDefaultView ( CheckRestTimeEmployees ) .Filter = item
            => ( ( EmployeeItem )item ) .EmployeeName .ToLower ( ) .Contains ( st );
    }

    public override void OnSelected ( )
    {
        LoadData ( ) ;
    }

    protected override void OnSelectedDevisionManagerChanged ( )
    {
        LoadData ( ) ;
    }

    protected override void OnSelectedMonthChanged ( )
    {
        LoadData ( ) ;
    }

    protected override void OnSelectedYearChanged ( )
    {
        LoadData ( ) ;
    }

    void ReloadEmployees ( )
    {
        // The dictionary check guarantees the indexer below finds each id; the month check then
        // drops employees not valid in the selected month.
        var validEmployees = DevisionManagerSelectorVM .GetFilteredEmployees ( WorkingEmployees ) 
            .Where ( x => DataService .DataRepository .E_Employees .ContainsKey ( x ) ) ;
        var employees = new List < EmployeeItem > ( ) ;
        foreach ( var e in validEmployees )
        {
            var model = DataService .DataRepository .E_Employees [ e ] ;
            if ( ModelExtensions .IsEmployeeValidInMonth ( model , MonthSelectorVM .SelectedYear , MonthSelectorVM .SelectedMonth .Month ) )
            {
                employees .Add ( new EmployeeItem ( this , model ) ) ;
            }
        }
        // The chain runs on a copy, so its removals leave the displayed rows untouched.
        CheckRestTimeEmployees .AddNewRange ( employees .OrderBy ( x => x .EmployeeName ) ) ;
        CurrentBatch = Guid .NewGuid ( ) ;
        LoadEmployeeData ( CurrentBatch , CheckRestTimeEmployees .ToList ( ) ) ;
    }
}
