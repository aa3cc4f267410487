using Microsoft.EntityFrameworkCore;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Extensions;
using Xunit;

namespace SOLVONEX.Tests.DataLayer;

public class EntityExtensionsTests
{
    [Fact]
    public void TranslateToListMergesTheRowsWithTrackedEntitiesAndMovesToTheNextResult()
    {
        using var ctx = World.Create();
        var company = ctx.C_Companies.Find(1)!;
        company.CompanyName = "lokal";
        var cObject = ctx.C_Objects.Find(10)!;
        cObject.Name = "lokal";
        using var command = ctx.Database.GetDbConnection().CreateCommand();
        // There are two result sets in one command, so the first TranslateToList must leave the
        // reader on the second.
        command.CommandText = "SELECT * FROM C_Companies ORDER BY C_CompanyID; SELECT * FROM C_Objects ORDER BY C_ObjectID";
        using var reader = command.ExecuteReader();

        // No merge option is given here, which means AppendOnly as the comment below says.
        var companies = ctx.TranslateToList<C_Companies>(reader, x => x.C_CompanyID);
        var objects = ctx.TranslateToList<C_Objects>(reader, x => x.C_ObjectID, mergeOption: MergeOption.OverwriteChanges);

        // AppendOnly keeps the tracked entity with its edit; a row not tracked yet is attached.
        Assert.Same(company, companies[0]);
        Assert.Equal("lokal", company.CompanyName);
        Assert.Equal(("Süd", 2, true, EntityState.Unchanged), (companies[1].CompanyName, companies[1].CompanyNumber, companies[1].IsActive, ctx.Entry(companies[1]).State));
        // OverwriteChanges puts the database values into the tracked entity.
        Assert.Same(cObject, objects[0]);
        Assert.Equal(("Rathaus", EntityState.Unchanged), (cObject.Name, ctx.Entry(cObject).State));
        // Every row of the second result comes back in query order, tracked or not.
        Assert.Equal([10, 20, 30], objects.Select(x => x.C_ObjectID));
    }
}
