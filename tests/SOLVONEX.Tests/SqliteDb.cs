using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using SOLVONEX.Modules.DataModel;

namespace SOLVONEX.Tests;

/// <summary>
/// The EF model on an open SQLite database in memory. The SQL Server functions the model's default
/// values call are registered on the connection; the database lives as long as the context.
/// </summary>
public static class SqliteDb
{
    public static TimeScheduleEntities Create()
    {
        var connection = new SqliteConnection("Data Source=:memory:");
        connection.Open();
        connection.CreateFunction("getdate", () => DateTime.Now);
        connection.CreateFunction("sysdatetime", () => DateTime.Now);
        connection.CreateFunction("newid", () => Guid.NewGuid().ToString().ToUpperInvariant());

        var context = new TimeScheduleEntities(new DbContextOptionsBuilder<TimeScheduleEntities>().UseSqlite(connection).Options);
        context.Database.EnsureCreated();
        return context;
    }
}
