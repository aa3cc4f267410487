using SOLVONEX.Modules.DataModel;
using SOLVONEX.UI.Views.Modules.Settings.SettingsViews.CraftTypes;
using SOLVONEX.UI.Views.Modules.Settings.SettingsViews.Factors;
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
        // A new craft type starts with the name "?", which is how the test finds it.
        var added = vm.CraftTypes.Single(x => x.Name == "?");
        (added.Name, added.ShortName, added.IsUnproductive) = ("Glasreinigung", "GR", true);
        vm.SaveCommand.Execute();
        // The delete comes after the save, so the new row is already stored when the old one goes.
        vm.CraftTypes.Single(x => x.CraftType.S_CraftTypeID == 1).DeleteCommand.Execute();

        // Clearing the tracker makes the queries below read stored rows rather than tracked
        // instances.
        world.Context.ChangeTracker.Clear();
        var saved = world.Context.S_CraftTypes.Single(x => x.ShortName == "GR");
        Assert.Equal(("Glasreinigung", true, true, 1), (saved.Name, saved.IsUnproductive, saved.IsActive, saved.H_LastUpdateTokenID));
        // Deleting deactivates the row instead of removing it, and drops it from the repository
        // cache.
        Assert.False(world.Context.S_CraftTypes.Find(1).IsActive);
        Assert.False(world.Repository.S_CraftTypes.ContainsKey(1));
        Assert.DoesNotContain(vm.CraftTypes, x => x.CraftType.S_CraftTypeID == 1);
    }

    [Fact]
    public void FactorTypesAddedOneAfterTheOtherGetTheirOwnIDsAndALaterSaveSucceeds()
    {
        var world = CompanyWorld.Create(ctx =>
        {
            ctx.Add(new TY_E_FactorInputTypes { TY_E_FactorInputTypeID = 1, Name = "Text", MaskText = "" });
            ctx.Add(new TY_E_FactorTypes { TY_E_FactorTypeID = 1, Name = "Schlüssel", FactorLabel = "Schlüssel", TY_E_FactorInputTypeID = 1, IsActive = true });
        });
        // Create does not fill this cache, so the test fills it from the rows that arrange added.
        world.Repository.TY_E_FactorTypes = world.Context.TY_E_FactorTypes.ToDictionary(x => x.TY_E_FactorTypeID);
        var vm = new FactorTypesViewVM();

        vm.AddCommand.Execute();
        vm.AddCommand.Execute();
        // Both added rows carry "?", and Zip names them in the order they were added.
        foreach (var (item, name) in vm.FactorTypes.Where(x => x.Name == "?").Zip(["Alarm", "Tor"]))
            item.Name = name;
        vm.SaveCommand.Execute();

        world.Context.ChangeTracker.Clear();
        // The seeded row has ID 1. Two rows added before one save must get 2 and 3 rather than the
        // same new ID.
        Assert.Equal(["Schlüssel", "Alarm", "Tor"], world.Context.TY_E_FactorTypes.OrderBy(x => x.TY_E_FactorTypeID).Select(x => x.Name));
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
