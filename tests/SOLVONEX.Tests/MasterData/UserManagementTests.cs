using Microsoft.Extensions.Logging.Abstractions;
using Prism.Events;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.FeatureFlags;
using SOLVONEX.Tests.DataLayer;
using SOLVONEX.UI.Views.Modules.UserManagement;
using SOLVONEX.UI.Views.Navigation;
using Xunit;

namespace SOLVONEX.Tests.MasterData;

public class UserManagementTests
{
    /// <summary>
    /// The screen as the admin (user 1) opens it, with a new user added as AddUser saves one.
    /// </summary>
    private static (TimeScheduleEntities Ctx, UserManagementViewVM Vm, UserItem User) NewUser()
    {
        var ctx = World.Create();
        ctx.AddRange(new TY_U_UserAccessTypes { TY_U_UserAccessTypeID = 2, Name = "Innendienst" },
                     new TY_U_SupervisorTypes { TY_U_SupervisorTypeID = 1, Name = "Vorarbeiter" },
                     new TY_U_ObjectRelationTypes { TY_U_ObjectRelationTypeID = 2, Name = "Innendienst" },
                     new TY_S_EmployeeTaxTypes { TY_S_EmployeeTaxTypeID = 3, Name = "Intern", ShortName = "I", TaxType = "I" },
                     new C_Companies { C_CompanyID = 100, CompanyName = "Intern", Name = "Intern", FullName = "Intern", CompanyNumber = 100, TY_COM_FederalStateID = 2, IsActive = true },
                     new U_Users { LastName = UserManagementViewVM.NEW_USER_NAME, TY_U_UserAccessTypeID = 3, IsActive = true });
        ctx.SaveChanges();
        var service = new MasterDataService(ctx);
        var vm = new UserManagementViewVM(service, NullLogger.Instance, new EventAggregator(), new Status(service.DataRepository.U_Users[1]));
        var user = new UserItem(vm, ctx.U_Users.Local.Single(x => x.LastName == UserManagementViewVM.NEW_USER_NAME), true);
        vm.Users.Insert(0, user);
        user.LastName = "Neu";
        user.FirstName = "Nina";
        user.LoginName = "nneu";
        user.Token = "NN";
        return (ctx, vm, user);
    }

    [Fact]
    public void NewUsersPasswordIsStoredHashedAndLetsTheUserLogIn()
    {
        var (ctx, vm, user) = NewUser();
        using var db = ctx;

        user.NewPassword = "kurz";
        Assert.Equal("Das Passwort muss aus mindestens 6 Zeichen bestehen.", user.PasswordValidator.Message);
        Assert.False(user.AcceptChanges());
        user.NewPassword = "geheim1";
        Assert.True(user.AcceptChanges());
        vm.DataService.DataRepository.SaveChanges();

        ctx.ChangeTracker.Clear();
        var stored = ctx.U_Users.Single(x => x.LoginName == "nneu");
        Assert.Equal((20, 20), (stored.Password.Length, stored.PasswordSalt.Length));
        Assert.Null(LoginViewVM.CheckLogin([stored], "nneu", "geheim1", out _));
        Assert.NotNull(LoginViewVM.CheckLogin([stored], "nneu", "geheim2", out _));
    }

    [Fact]
    public void LoginNameInUseIsRefusedAndNothingIsWritten()
    {
        var (ctx, _, user) = NewUser();
        using var db = ctx;

        user.LoginName = "admin";
        user.NewPassword = "geheim1";

        Assert.Equal("Dieser Login-Name ist bereits vergeben.", user.LoginNameValidator.Message);
        Assert.False(user.AcceptChanges());
        Assert.Null(user.Child.LoginName);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void NewInternalUserGetsCostCentreZoneSecondUserEmployeeAndRelationsOnlyWithTheFlag(bool enabled)
    {
        var (ctx, vm, user) = NewUser();
        using var db = ctx;
        user.NewPassword = "geheim1";
        user.UserAccessType = vm.UserAccessTypes.Single(x => x.TY_U_UserAccessTypeID == 2);
        Assert.True(user.AcceptChanges());
        vm.DataService.DataRepository.SaveChanges();
        FeatureFlags.Init(new Dictionary<Guid, SYS_FeatureFlags> { [FeatureFlags.UsersEnableInternalUserAutomatism] = new SYS_FeatureFlags { IsEnabled = enabled } });

        if (!enabled)
        {
            vm.CheckAutomatisms(user, () => Assert.Fail("automatism ran"));
            Assert.Equal((3, 3, 2), (ctx.U_Users.Count(), ctx.C_Objects.Count(), ctx.E_Employees.Count()));
            return;
        }
        World.Wait<bool>(cb => vm.CheckAutomatisms(user, () => cb(true)));

        var id = user.Child.U_UserID;
        var costCentre = ctx.C_Objects.Single(x => x.C_CompanyID == 100);
        Assert.Equal(("Neu, Nina", id + 100000), (costCentre.Name, costCentre.CostUnit));
        Assert.Equal("1", ctx.C_WorkZones.Single(x => x.C_ObjectID == costCentre.C_ObjectID).Number);
        var second = ctx.U_Users.Single(x => x.LoginName == "nneubl");
        Assert.Equal(("Nina BL", "nneubl", (short)3, 20), (second.FirstName, second.Token, second.TY_U_UserAccessTypeID, second.Password.Length));
        Assert.Null(LoginViewVM.CheckLogin([second], "nneubl", "geheim1", out _));
        var employee = ctx.E_Employees.Single(x => x.C_ObjectID == costCentre.C_ObjectID);
        Assert.Equal(("Nina AN", id + 100000, (short?)3), (employee.FirstName, employee.EmployeeNumber, employee.TY_S_EmployeeTaxTypeID));
        Assert.Equal((second.U_UserID, employee.E_EmployeeID), ctx.U_EmployeeRelations.Select(x => new { x.U_UserID, x.E_EmployeeID }).AsEnumerable().Select(x => (x.U_UserID, x.E_EmployeeID)).Single());
        Assert.Equal((id, second.U_UserID), ctx.U_SupervisorRelations.Select(x => new { x.Parent_UserID, x.Child_UserID }).AsEnumerable().Select(x => (x.Parent_UserID, x.Child_UserID)).Single());
        Assert.Equal([(id, (short)2), (second.U_UserID, (short)1)],
                     ctx.U_ObjectRelations.Where(x => x.C_ObjectID == costCentre.C_ObjectID).Select(x => new { x.U_UserID, x.TY_U_ObjectRelationTypeID }).AsEnumerable().Select(x => (x.U_UserID, x.TY_U_ObjectRelationTypeID)).Order());
        // The screen lists the second user and shows it as the internal user's division manager.
        Assert.Contains(vm.Users, x => x.Child == second);
        Assert.True(user.Relationships[0].RelationshipItems.Single(x => x.ChildID == second.U_UserID).HasRelationShip);
        Assert.False(user.IsNewUser);
    }
}
