using SOLVONEX.UI.Views.Modules.Settings.SettingsViews.CraftTypes;
using SOLVONEX.UI.Views.Modules.Settings.SettingsViews.SpecialHolidays;
using Xunit;

namespace SOLVONEX.Tests.CompanyManagement;

public class SettingsTests
{
    [Fact]
    public void CraftTypeIsAddedEditedAndSavedAndADeletedOneLeavesTheCache()
    {
        var world = CompanyWorld.Create();
        var vm = new CraftTypesViewVM();

        vm.AddCommand.Execute();
        var added = vm.CraftTypes.Single(x => x.Name == "?");
        (added.Name, added.ShortName, added.IsUnproductive) = ("Glasreinigung", "GR", true);
        vm.SaveCommand.Execute();
        vm.CraftTypes.Single(x => x.CraftType.S_CraftTypeID == 1).DeleteCommand.Execute();

        world.Context.ChangeTracker.Clear();
        var saved = world.Context.S_CraftTypes.Single(x => x.ShortName == "GR");
        Assert.Equal(("Glasreinigung", true, true, 1), (saved.Name, saved.IsUnproductive, saved.IsActive, saved.H_LastUpdateTokenID));
        Assert.False(world.Context.S_CraftTypes.Find(1).IsActive);
        Assert.False(world.Repository.S_CraftTypes.ContainsKey(1));
        Assert.DoesNotContain(vm.CraftTypes, x => x.CraftType.S_CraftTypeID == 1);
    }

    [Fact]
    public void SpecialHolidayIsAddedAndSavedWithItsFederalState()
    {
        var world = CompanyWorld.Create();
        var vm = new SpecialHolidaysViewVM();

        vm.AddCommand.Execute();
        var added = vm.SpecialHolidays.Single(x => x.Name == "?");
        added.Name = "Fronleichnam";
        added.YearlyDate = new DateTime(2026, 6, 4);
        added.SelectedFederalStateItem = added.FederalStateItems.Single();
        added.DefaultGrantHoliday = false;
        vm.SaveCommand.Execute();

        world.Context.ChangeTracker.Clear();
        var saved = world.Context.TY_COM_SpecialHolidays.Single(x => x.Name == "Fronleichnam");
        Assert.Equal((new DateTime(2026, 6, 4), (short?)2, false, true, 1), (saved.YearlyDate, saved.TY_COM_FederalStateID, saved.DefaultGrantHoliday, saved.IsActive, saved.H_LastUpdateTokenID));
    }
}
