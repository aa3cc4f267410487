using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.Tests.DataLayer;
using SOLVONEX.UI.Views.Common.Views;
using Xunit;

namespace SOLVONEX.Tests.Dialogs;

// The search (CollectionViewSource filters) and the month selector (DesignTimeHelper, a
// DependencyObject) need WPF and can't run here.
public class SelectorTests
{
    [Fact]
    public void SiteSelectorStepsThroughTheSitesOfTheDivisionManager()
    {
        using var ctx = World.Create();
        // The division manager (user 2) is given sites 10 and 30 here, while site 20 goes to user
        // 1, so the selector lists only 10 and 30.
        ctx.AddRange(new U_ObjectRelations { U_UserID = 2, C_ObjectID = 10, TY_U_ObjectRelationTypeID = 1 },
                     new U_ObjectRelations { U_UserID = 2, C_ObjectID = 30, TY_U_ObjectRelationTypeID = 1 },
                     new U_ObjectRelations { U_UserID = 1, C_ObjectID = 20, TY_U_ObjectRelationTypeID = 1 });
        ctx.Store();
        var manager = ctx.U_Users.Find(2);
        var status = Fake<INavigationStatusService>.With(new { CurrentUser = manager });
        // ServiceLocator.Current is static, so each test installs its own provider before it
        // builds view models.
        ServiceLocator.Current.SetServiceProvider(new ServiceCollection().AddSingleton(status).AddSingleton(Fake<ISettingsService>.With(new { }))
                                                                         .AddSingleton<ILogger>(NullLogger.Instance).BuildServiceProvider());
        var repository = new TestRepository
                         {
                             Context = ctx, C_Companies = ctx.C_Companies.ToDictionary(x => x.C_CompanyID), C_Objects = ctx.C_Objects.ToDictionary(x => x.C_ObjectID),
                             TY_COM_FederalStates = ctx.TY_COM_FederalStates.ToDictionary(x => x.ShortName)
                         };
        // Lookups are read for the division manager, which is why user 1's site is missing from
        // AllObjects.
        var lookups = World.Wait<ISchedulingLookupsDataResult>(cb => World.Service(ctx).SchedulingRepository.GetSchedulingLookups(manager, cb));
        var selector = new ObjectSelectorVM(Fake<IDataService>.With(new { DataRepository = (IDataRepository)repository }), status, lookups);
        var changed = new List<string>();
        selector.ObjectChanged += (site, company, state) => changed.Add($"{state.Child.ShortName}/{company.Child.CompanyNumber}/{site.Child.CostUnit}");

        Assert.Equal(["4711 - Rathaus", "4800 - Bahnhof"], selector.AllObjects.Select(x => x.DisplayName));
        // The two changes to expect here are 4711 and then 4800. After the second step
        // HasNextObject is false, and a third NextObject raises no change. PreviousObject then
        // returns to the first site.
        selector.NextObject();
        selector.NextObject();
        Assert.False(selector.HasNextObject);
        selector.NextObject();
        selector.PreviousObject();
        Assert.False(selector.HasPreviousObject);
        Assert.Equal(["BY/1/4711", "BY/2/4800", "BY/1/4711"], changed);
    }
}
