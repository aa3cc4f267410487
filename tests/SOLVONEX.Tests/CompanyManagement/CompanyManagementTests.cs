using Microsoft.Extensions.Logging.Abstractions;
using Prism.Events;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.Tests.DataLayer;
using SOLVONEX.UI.Views.Modules.CompanyManagement;
using System.Windows.Input;
using Xunit;

namespace SOLVONEX.Tests.CompanyManagement;

// Adding and deleting (AddItem, DeleteItem) name MessageBox in their bodies and so can't run without WPF.
public class CompanyManagementTests
{
    // The view model as the view gets it; the tree is there once the load has called back.
    private static CompanyManagementViewVM Open(CompanyWorld world)
    {
        var vm = new CompanyManagementViewVM(NullLogger.Instance, new EventAggregator(), world.Data, world.Status);
        Assert.True(SpinWait.SpinUntil(() => vm.FederalStates.Count > 0, 10000), "tree not loaded");
        return vm;
    }

    // Selecting a node as a click in the tree does: the node, then the behaviour's SelectedItem.
    private static T Select<T>(CompanyManagementViewVM vm, T item) where T : ICompanyItem
    {
        item.IsSelected = true;
        vm.SelectedItem = item;
        return item;
    }

    private static CompanyItem Company(CompanyManagementViewVM vm, int id)
    {
        var state = vm.FederalStates.Single();
        state.IsExpanded = true;
        var company = state.Companies.Single(x => x.Child.C_CompanyID == id);
        company.IsExpanded = true;
        return company;
    }

    private static void Save(CompanyManagementViewVM vm, CompanyWorld world)
    {
        vm.SaveItemCommand.Execute();
        Assert.True(world.Saved.Wait(10000), "not saved");
        world.Context.ChangeTracker.Clear();
    }

    [Fact]
    public void EditedSiteIsSavedWithItsUserAssignmentsTargetHoursHolidayGrantAndCompany()
    {
        var world = CompanyWorld.Create(ctx =>
        {
            ctx.Add(new TY_U_UserAccessTypes { TY_U_UserAccessTypeID = 5, Name = "Nur Lesen (Objekte)" });
            ctx.Add(new TY_U_ObjectRelationTypes { TY_U_ObjectRelationTypeID = 3, Name = "Nur Lesen" });
            ctx.Add(new U_Users { U_UserID = 3, LastName = "Leser", LoginName = "leser", TY_U_UserAccessTypeID = 5 });
        });
        var vm = Open(world);
        var site = Select(vm, Company(vm, 1).Objects.Single(x => x.Child.C_ObjectID == 10));

        site.Name = "Rathaus Nord";
        site.DevisionManagerRelationShipManagementViewVM.RelationshipItems.Single().HasRelationShip = true;
        site.ReadOnlyUserRelationShipManagementViewVM.RelationshipItems.Single().HasRelationShip = true;
        site.CraftTypes.Single().MonthlyHoursTarget = "160";
        site.SpecialHolidays.Single().GrantHoliday = true;
        var south = Company(vm, 2);
        site.SelectedCompanyItem = south;
        Save(vm, world);

        var saved = world.Context.C_Objects.Find(10);
        Assert.Equal(("Rathaus Nord", 2), (saved.Name, saved.C_CompanyID));
        Assert.Contains(site, south.Objects);
        Assert.Equal([(2, (short)1), (3, (short)3)], world.Context.U_ObjectRelations.Where(x => x.C_ObjectID == 10).OrderBy(x => x.U_UserID).Select(x => ValueTuple.Create(x.U_UserID, x.TY_U_ObjectRelationTypeID)));
        Assert.Equal(160, world.Context.C_Objects_CraftTypes.Single(x => x.C_ObjectID == 10).MonthlyHoursTarget);
        Assert.True(world.Context.C_Objects_SpecialHolidays.Single(x => x.C_ObjectID == 10).GrantHoliday);
    }

    [Fact]
    public void ActualBillingDefaultRewritesOnlyTheCurrentMonthsSchedulesOfTaxTypesTwoAndThree()
    {
        var now = DateTime.Now;
        var last = now.AddMonths(-1);
        var world = CompanyWorld.Create(ctx =>
        {
            ctx.E_Employees.Find(1000).TY_S_EmployeeTaxTypeID = 2;
            ctx.E_Employees.Find(2000).TY_S_EmployeeTaxTypeID = 1;
            World.Zone(ctx, 10, (short)now.Year, (short)now.Month, 101, 1000).IsActualBilling = false;
            World.Zone(ctx, 10, (short)now.Year, (short)now.Month, 102, 2000).IsActualBilling = false;
            World.Zone(ctx, 10, (short)last.Year, (short)last.Month, 101, 1000).IsActualBilling = false;
        });
        var vm = Open(world);
        var site = Select(vm, Company(vm, 1).Objects.Single(x => x.Child.C_ObjectID == 10));

        site.IsDefaultActualBilling = true;
        Save(vm, world);

        Assert.True(world.Context.C_Objects.Find(10).IsDefaultActualBilling);
        var zones = world.Context.S_ZoneSchedules.Select(x => new { x.C_WorkZoneID, x.S_MonthSchedule.Month, x.IsActualBilling }).ToList();
        Assert.True(zones.Single(x => x.C_WorkZoneID == 101 && x.Month == now.Month).IsActualBilling);
        Assert.False(zones.Single(x => x.C_WorkZoneID == 102).IsActualBilling);
        Assert.False(zones.Single(x => x.C_WorkZoneID == 101 && x.Month == last.Month).IsActualBilling);
    }

    [Fact]
    public void AnUntouchedSiteWhoseStoredTargetHoursAreEmptyHasNoChanges()
    {
        var world = CompanyWorld.Create(ctx => ctx.Add(new C_Objects_CraftTypes { C_ObjectID = 10, S_CraftTypeID = 1, IsActive = true }));
        var vm = Open(world);

        var site = Select(vm, Company(vm, 1).Objects.Single(x => x.Child.C_ObjectID == 10));

        Assert.NotNull(site.CraftTypes.Single().ObjectCraftType);
        Assert.False(site.CraftTypes.Single().HasChanges);
    }

    [Fact]
    public void EditingOrRevertingACompanySiteOrWorkZoneTellsTheViewWhetherItCanBeSaved()
    {
        var world = CompanyWorld.Create();
        var vm = Open(world);
        var raised = 0;
        vm.SaveItemCommand.CanExecuteChanged += (_, _) => raised++;
        ICommand save = vm.SaveItemCommand;

        // A company selected but not expanded, and a work zone (a leaf, never expanded).
        var state = vm.FederalStates.Single();
        state.IsExpanded = true;
        var company = Select(vm, state.Companies.Single(x => x.Child.C_CompanyID == 2));
        raised = 0;
        company.CompanyName = "Süd-West";
        Assert.True(raised > 0 && save.CanExecute(null));
        // Brought back to its stored value, the edit no longer makes it savable.
        raised = 0;
        company.CompanyName = company.Child.CompanyName;
        Assert.True(raised > 0 && !save.CanExecute(null));

        var site = Company(vm, 1).Objects.Single(x => x.Child.C_ObjectID == 10);
        site.IsExpanded = true;
        var zone = Select(vm, site.WorkZones[0]);
        raised = 0;
        zone.Number = "1A";
        Assert.True(raised > 0 && save.CanExecute(null));
        raised = 0;
        zone.Number = zone.Child.Number;
        Assert.True(raised > 0 && !save.CanExecute(null));
        Select(vm, site).CostUnit++;
        raised = 0;
        site.CostUnit--;
        Assert.True(raised > 0 && !save.CanExecute(null));
    }

    [Fact]
    public void InvalidNameOrNumberKeepsEachLevelFromSaving()
    {
        var world = CompanyWorld.Create();
        var vm = Open(world);
        var company = Select(vm, Company(vm, 1));

        company.CompanyName = " ";
        company.CompanyNumber = 0;
        vm.SaveItemCommand.Execute();
        Assert.Equal(("Sie müssen einen Betriebsnamen eintragen", "Sie müssen eine gültige Betriebsnummer eintragen"), (company.CompanyNameValidator.Message, company.CompanyNumberValidator.Message));
        Assert.Equal("Nord", company.Child.CompanyName);

        var site = Select(vm, company.Objects.Single(x => x.Child.C_ObjectID == 10));
        site.Name = "";
        Assert.False(site.AcceptChanges());
        site.Name = "Rathaus";
        site.CostUnit = 0;
        Assert.False(site.AcceptChanges());
        Assert.Equal(4711, site.Child.CostUnit);

        site.IsExpanded = true;
        Assert.Equal(["1", "2", "10"], site.WorkZones.Select(x => x.Child.Number));
        var zone = Select(vm, site.WorkZones[2]);
        zone.Number = "10b";
        Assert.False(zone.AcceptChanges());
        zone.Number = "10B";
        Assert.True(zone.AcceptChanges());
        Assert.Equal("10B", zone.Child.Number);
    }
}
