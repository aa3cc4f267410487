/*
 * Represents one manager notice on a zone schedule as a list row, showing the note together with
 * who last changed it and when. From the row the user can select the notice, delete it after
 * confirmation, open its object and work zone, or toggle whether the note carries over to the next
 * month. Deletion and carry-over are passed to the parent view model with this row as a
 * one-element collection. A selection change refreshes the parent's delete-selected command.
 */
using SOLVONEX.Modules.DataModel;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Windows;

namespace SOLVONEX.UI.Views.Modules.Lists.Views.DevisionManagerNotices.Items;

public class UncheckedNoticeItem : BindableBase
{
    private bool _isSelected;
    private bool _notesApplyNextMonth;

    public UncheckedNoticeItem(DevisionManagerNoticesViewVM parent)
    {
        Parent = parent;
        Initialize();
    }

    public C_Objects C_Object { get; set; }
    public C_WorkZones C_WorkZones { get; set; }
    public DateTime CurrentMonth { get; set; }
    public DelegateCommand DeleteItemCommand { get; private set; }
    public E_Employees Employee { get; set; }
    public string EmployeeNumber => Employee?.EmployeeNumber.ToString() ?? "-";
    public bool IsInitialized { get; set; }

    /// <summary>
    /// Raises CanExecuteChanged on the parent's delete-selected command on every set, even when the
    /// value is unchanged, and only then notifies the binding.
    /// </summary>
    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            _isSelected = value;
            Parent.DeleteSelectedCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged();
        }
    }

    public DelegateCommand NavigateToObjectCommand { get; private set; }

    public bool NotesApplyNextMonth
    {
        get => _notesApplyNextMonth;
        set
        {
            if (value == _notesApplyNextMonth)
                return;
            _notesApplyNextMonth = value;
            RaisePropertyChanged();
            OnApplyNextMonthChanged();
        }
    }

    public string Notice => S_ZoneSchedules.NotesDevisionManager;
    public DevisionManagerNoticesViewVM Parent { get; set; }
    public S_ZoneSchedules S_ZoneSchedules { get; set; }

    /// <summary>
    /// Falls back to the creation time when the schedule has never been updated.
    /// </summary>
    public DateTime UpdatedDate { get => S_ZoneSchedules.H_LastUpdate ?? S_ZoneSchedules.H_Created; }

    public string UpdatedToken
    {
        get
        {
            // Formats the date with the current culture's day and month names, then appends the
            // login name, or "unbekannt" when no user is set.
            return UpdatedDate.ToString("ddd. dd. MMMM yyyy, HH:mm") + (UpdateUser != null ? $", {UpdateUser.LoginName}" : ", unbekannt");
        }
    }

    public string UpdatedTokenToolTip
    {
        get
        {
            return UpdateUser != null ? $"{UpdatedToken} ({UpdateUser.LastName}, {UpdateUser.FirstName})" : UpdatedToken;
        }
    }

    public U_Users UpdateUser { get; set; }

    private void DeleteItem()
    {
        // Only OK deletes the notice, and OK is the default button; Cancel or closing the box does
        // nothing.
        switch (MessageBox.Show("Möchten Sie die ausgewählte Notiz wirklich löschen? Dieser Vorgang kann nicht rückgängig gemacht werden!",
                                 $"{C_Object.Name} Notiz löschen",
                                 MessageBoxButton.OKCancel,
                                 MessageBoxImage.Warning,
                                 MessageBoxResult.OK))
        {
            case MessageBoxResult.OK:
                Parent.DeleteItems([this]);
                break;
            default: break;
        }
    }

    private void Initialize()
    {
        // Delete is enabled by the parent's parent HasUserWriteAccess, read each time the
        // command's CanExecute is queried.
        DeleteItemCommand = new DelegateCommand(DeleteItem, () => Parent.Parent.HasUserWriteAccess);
        NavigateToObjectCommand = new DelegateCommand(NavigateToObject);
        IsInitialized = true;
    }

    /// <summary>
    /// Year and month of CurrentMonth are narrowed to short for the parent's NavigateToObject,
    /// along with the object and work zone IDs.
    /// </summary>
    private void NavigateToObject() => Parent.Parent.NavigateToObject(C_Object.C_ObjectID, C_WorkZones.C_WorkZoneID, (short)CurrentMonth.Year, (short)CurrentMonth.Month);

    private void OnApplyNextMonthChanged()
    {
        // The change is forwarded only when the new value differs from the flag stored on the
        // schedule, so setting the stored value again sends no update.
        if (IsInitialized && S_ZoneSchedules.NotesDevisionManagerApplyNextMonth != NotesApplyNextMonth)
            Parent.ApplyNextMonth([this], NotesApplyNextMonth);
    }
}
