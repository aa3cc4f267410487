using SOLVONEX.Modules.DataModel;
using SOLVONEX.Tests.DataLayer;
using SOLVONEX.UI.Views.Modules.EmployeeManagement;
using Xunit;

namespace SOLVONEX.Tests.MasterData;

public class EmployeeManagementTests
{
    [Fact]
    public void MergingADuplicateRepointsItsZonesCopiesItsRelationsAndDeactivatesIt()
    {
        // Zones 101 and 102 belong to the duplicate 1000 and zone 201 to the target 2000, so after
        // the merge every schedule must name 2000.
        using var ctx = World.Create();
        World.Zone(ctx, 10, 2024, 3, 101, 1000);
        World.Zone(ctx, 10, 2024, 4, 102, 1000);
        World.Zone(ctx, 20, 2024, 3, 201, 2000);
        // User 1 is already linked to the target, so only user 2's link to the duplicate has to be
        // copied.
        ctx.AddRange(new U_EmployeeRelations { U_UserID = 1, E_EmployeeID = 1000, TY_U_EmployeeRelationTypeID = 1 },
                     new U_EmployeeRelations { U_UserID = 2, E_EmployeeID = 1000, TY_U_EmployeeRelationTypeID = 1 },
                     new U_EmployeeRelations { U_UserID = 1, E_EmployeeID = 2000, TY_U_EmployeeRelationTypeID = 1 });
        var duplicate = ctx.E_Employees.Find(1000)!;
        // Both flags are set first so the final assert can tell that the merge cleared them.
        duplicate.IsActive = duplicate.IsApproved = true;
        ctx.SaveChanges();
        var service = new MasterDataService(ctx);
        // The cache holds the context's tracked entities, so the target wraps the same instance
        // the context saves.
        var target = new DuplicateItem(new EmployeeItem(null, service.DataRepository.E_Employees[2000]));

        Assert.True(World.Wait<bool>(cb => ReplaceEmployeeVM.Replace(service, 1, duplicate, target, cb)));

        // Clearing the tracker makes the asserts read the saved rows rather than the instances
        // still in memory.
        ctx.ChangeTracker.Clear();
        Assert.All(ctx.S_ZoneSchedules.ToList(), x => Assert.Equal(2000, x.E_EmployeeID));
        // The user already linked to the target is not linked twice; the source keeps its links.
        Assert.Equal([(1, 1000), (1, 2000), (2, 1000), (2, 2000)],
                     ctx.U_EmployeeRelations.Select(x => new { x.U_UserID, x.E_EmployeeID }).AsEnumerable().Select(x => (x.U_UserID, x.E_EmployeeID)).Order());
        duplicate = ctx.E_Employees.Find(1000)!;
        Assert.False(duplicate.IsActive || duplicate.IsApproved);
    }
}
