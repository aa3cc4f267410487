/*
 * Wraps one special holiday for one object as a grant checkbox. The checkbox is backed by the
 * object's stored setting row, or by the holiday's default when no row exists. The constructor
 * reads the current user's ID and loads the checkbox through RejectChanges before IsInitialized is
 * set, so only later edits call Parent.EscalateChanges. AcceptChanges writes the value back,
 * creating a row and registering it in the repository cache when needed.
 */
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Helper;
using Prism.Mvvm;

namespace SOLVONEX.UI.Views.Modules.CompanyManagement;

public class SpecialHolidayItem : BindableBase
{
    private bool _grantHoliday;

    public int CurrentUserID { get; set; }
    /// <summary>
    /// Example: a holiday named X without a YearlyDate shows "kein Datum : X".
    /// </summary>
    public string DisplayName => (Holiday.YearlyDate is not null ? Holiday.YearlyDate.Value.ToShortDateString() : "kein Datum") + " : " + Holiday.Name;
    /// <summary>
    /// Shows the last-update stamp of the stored row, or a fixed text while no row exists.
    /// AcceptChanges raises this property after saving.
    /// </summary>
    public string Footer => ObjectHoliday is not null ? TokenHelper.GetTokenString(ObjectHoliday.H_LastUpdate, ObjectHoliday.H_LastUpdateTokenID, TokenType.Updated) : "noch nicht bearbeitet";
    public bool GrantHoliday
    {
        get => _grantHoliday;
        set
        {
            _grantHoliday = value;
            OnGrantHolidayChanged();
            RaisePropertyChanged(nameof(GrantHoliday));
        }
    }
    public bool HasChanges
    {
        get
        {
            // Without a stored row, a change means differing from the holiday default. For
            // example, a default of true and a ticked checkbox counts as unchanged even though
            // nothing is stored yet.
            return ObjectHoliday is null ? Holiday.DefaultGrantHoliday != GrantHoliday : ObjectHoliday.GrantHoliday != GrantHoliday;
        }
    }
    public TY_COM_SpecialHolidays Holiday { get; set; }
    public bool IsInitialized { get; set; }
    public C_Objects_SpecialHolidays ObjectHoliday { get; set; }
    public ObjectItem Parent { get; set; }
    public string ToolTip => Holiday.Description;
    public SOLVONEX.SharedLibrary.Services.IDataRepository DataRepository => Parent.Parent.Parent.Parent.DataService.DataRepository; // shortcut

    public SpecialHolidayItem(ObjectItem parent, TY_COM_SpecialHolidays holiday, C_Objects_SpecialHolidays objectHoliday)
    {
        Parent = parent;
        Holiday = holiday;
        ObjectHoliday = objectHoliday;
        Initialize();
    }

    /// <summary>
    /// Save the changes
    /// </summary>
    public void AcceptChanges()
    {
        var c_objectID = Parent.Child.C_ObjectID;

        // On the first save for this holiday, the new row goes into the data context and also into
        // the repository's per-object list, which is created if the object has none yet.
        if (ObjectHoliday is null)
        {
            ObjectHoliday = new C_Objects_SpecialHolidays
            {
                C_ObjectID = c_objectID,
                TY_COM_SpecialHolidayID = Holiday.TY_COM_SpecialHolidayID,
                GrantHoliday = GrantHoliday,
                H_Created = System.DateTime.Now,
                H_CreatedTokenID = CurrentUserID,
                H_LastUpdate = System.DateTime.Now,
                H_LastUpdateTokenID = CurrentUserID
            };
            DataRepository.Context.C_Objects_SpecialHolidays.Add(ObjectHoliday);
            if (!DataRepository.C_Objects_SpecialHolidays.ContainsKey(c_objectID))
            {
                DataRepository.C_Objects_SpecialHolidays[c_objectID] = new();
            }
            DataRepository.C_Objects_SpecialHolidays[c_objectID].Add(ObjectHoliday);
        }
        else
        {
            // The audit stamp is only touched when the value really differs from the stored one.
            if (GrantHoliday != ObjectHoliday.GrantHoliday)
            {
                ObjectHoliday.GrantHoliday = GrantHoliday;
                ObjectHoliday.H_LastUpdate = System.DateTime.Now;
                ObjectHoliday.H_LastUpdateTokenID = CurrentUserID;
            }
        }
        RaisePropertyChanged(nameof(Footer));
    }

    private void Initialize()
    {
        // Must run before RejectChanges and before any save, since AcceptChanges stamps rows with
        // CurrentUserID.
        CurrentUserID = Parent.Parent.Parent.Parent.StatusService.CurrentUser.U_UserID;
        RejectChanges();
        IsInitialized = true;
    }

    protected virtual void OnGrantHolidayChanged()
    {
        if (IsInitialized)
        {
            Parent.EscalateChanges();
        }
    }

    /// <summary>
    /// Reset the changes
    /// </summary>
    public void RejectChanges()
    {
        // Setting GrantHoliday also runs OnGrantHolidayChanged, which escalates only once
        // IsInitialized is true.
        GrantHoliday = ObjectHoliday is not null ? ObjectHoliday.GrantHoliday : Holiday.DefaultGrantHoliday;
    }
}
