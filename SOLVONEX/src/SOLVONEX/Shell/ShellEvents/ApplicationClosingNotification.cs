using SOLVONEX.SharedLibrary.Events;
using SOLVONEX.SharedLibrary.Helper;

namespace SOLVONEX.Shell.ShellEvents
{
    /// <summary>
    /// Represents an event that is triggered when the application is closing.
    /// </summary>
    public class ApplicationClosingNotification : IApplicationClosingNotification
    {
        /// <summary>
        /// Set only by FinalizeShutdown, and only when an interceptor is registered.
        /// </summary>
        private DateTime _shutdownTimeout;


        /// <summary>
        /// Initializes a new instance of the ApplicationClosingNotification class.
        /// </summary>
        public ApplicationClosingNotification()
        {
            Intercepters = new System.Collections.Concurrent.ConcurrentDictionary<object, bool>();
            CanClose = true;
        }

        /// <summary>
        /// Gets a value indicating whether the application can be closed.
        /// </summary>
        public bool CanClose { get; private set; }

        /// <summary>
        /// Gets a collection of interceptors that can cancel the close operation.
        /// </summary>
        public IDictionary<object, bool> Intercepters { get; }

        /// <summary>
        /// Polls every 100 ms until every interceptor reports true or 30 seconds pass, then exits
        /// the process forcibly either way.
        /// </summary>
        private async void CheckShutdown()
        {
            if (DateTime.Now < _shutdownTimeout)
            {
                if (Intercepters.Any(x => !x.Value))
                {
                    // The recheck runs on the thread pool, so it never blocks the UI thread.
                    _ = Task.Run(async () =>
                    {
                        await Task.Delay(100);
                        CheckShutdown();
                    });
                    return;
                }
            }

            await Task.Delay(100); // let die tasks do their stuff
            Environment.Exit(0);
        }

        /// <summary>
        /// Finalizes the shutdown process.
        /// </summary>
        public void FinalizeShutdown()
        {
            // With no interceptors the WPF shutdown runs normally. Otherwise the process is ended
            // through Environment.Exit after the wait.
            if (!CanClose)
            {
                _shutdownTimeout = DateTime.Now.AddSeconds(30);
                CheckShutdown();
            }
            else
            {
                Thread.Sleep(100); // let die tasks do their stuff
                System.Windows.Application.Current.Shutdown(0);
            }
        }

        /// <summary>
        /// Intercepts the close operation.
        /// </summary>
        /// <param name="interceptor">The interceptor that is intercepting the close operation.</param>
        public void InterceptClose(object interceptor)
        {
            // Registers the interceptor as not yet finished. Calling this again for the same
            // object resets it to false.
            Intercepters[interceptor] = false;
            CanClose = false;
        }
    }
}
