using Microsoft.EntityFrameworkCore;
using SOLVONEX.SharedLibrary.Services;
using Xunit;

namespace SOLVONEX.Tests.DataLayer;

public class DataServiceTests
{
    /// <summary>
    /// The operation runs off the test thread and shows its dialogs from there. This waits up to 10
    /// s under the same lock and expects exactly one error.
    /// </summary>
    private static (string Message, bool IsError, Action Repeat) Error(Dialogs dialogs)
    {
        Assert.True(SpinWait.SpinUntil(() => { lock (dialogs.Shown) return dialogs.Shown.Any(x => x.IsError); }, 10000), "no error shown");
        lock (dialogs.Shown)
            return dialogs.Shown.Single(x => x.IsError);
    }

    [Fact]
    public void FailingOperationIsTriedTwiceThenTheErrorOffersARepeat()
    {
        var dialogs = new Dialogs();
        var service = World.Service(null, dialogs);
        var tries = 0;
        var called = false;

        // Interlocked is used because the operation runs on another thread.
        service.ExecuteAsyncOperation(ds => { Interlocked.Increment(ref tries); throw new InvalidOperationException(); }, r => called = true, message: "Laden der Objekte");

        var error = Error(dialogs);
        // Two tries are made before the error is shown, and the result callback is never called on
        // failure.
        Assert.Equal(2, tries);
        Assert.False(called);
        Assert.Contains("Fehler beim Datenbankzugriff: 'Laden der Objekte'", error.Message);

        lock (dialogs.Shown)
            dialogs.Shown.Clear();
        // Repeat runs the whole operation again with its own two tries: 2 + 2 = 4.
        error.Repeat();
        Error(dialogs);
        Assert.Equal(4, tries);
    }

    [Theory]
    [InlineData(false, 2)]
    [InlineData(true, 3)]
    public void ResolvedConcurrencyConflictDoesNotUseUpAnAttemptButLaterFailuresDo(bool keepFailing, int expectedTries)
    {
        var dialogs = new Dialogs();
        var service = World.Service(null, dialogs);
        var tries = 0;

        // The first try throws a concurrency conflict. When retries succeed, the second try
        // returns 2. When they keep failing, tries 2 and 3 throw, so the conflict did not count as
        // one of the two attempts.
        Action<Action<IExecutionResult<int>>> run = cb => service.ExecuteAsyncOperation(ds => ++tries == 1 ? throw new DbUpdateConcurrencyException("Konflikt", [])
                                                                                      : keepFailing ? throw new InvalidOperationException() : tries,
                                                                                cb);

        if (keepFailing)
        {
            run(_ => { });
            Error(dialogs);
        }
        else
            Assert.Equal(2, World.Wait(run).Result);
        Assert.Equal(expectedTries, tries);
    }
}
