using System;
using System.Threading;
using System.Threading.Tasks;
using SOLVONEX.SharedLibrary.Extensions;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;

namespace SOLVONEX.SharedLibrary.Helper
{
    /// <summary>
    /// A static class for cross-thread synchronization
    /// </summary>
    public static class StaticSyncContext
    {
        /// <summary>
        /// Stores the main thread ID
        /// </summary>
        private static int _mainThreadId;

        // ReSharper disable once InconsistentNaming
        private static TaskScheduler _syncScheduler;

        /// <summary>
        /// Initializes the scheduler instance
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// Scheduler has been already initialized
        /// </exception>
        public static void Initialize()
        {
            // check if already initialized
            if (_mainThreadId != 0) {
                // Initialize may run only once per process; the calling thread is recorded as the
                // main thread.
                throw new InvalidOperationException("sync scheduler is already initialized!");
            }

            // Managed thread IDs are never 0, so 0 marks the not-initialized state.
            _mainThreadId = Thread.CurrentThread.ManagedThreadId;
        }

        /// <summary>
        /// Sets/gets the syncronization scheduler
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// Scheduler has been already set or it has not been initialized
        /// </exception>
        public static TaskScheduler SyncScheduler {
            
            get { return _syncScheduler; }
            // Write-once setter: it needs Initialize to have run before, on the same thread, and a
            // non-null value.
            set {
                // check if already initialized
                if (_syncScheduler != null) {
                    throw new InvalidOperationException("sync scheduler already initialized!");
                }

                // check the value
                if (value == null) {
                    throw new InvalidOperationException("sync scheduler should not be null!");
                }

                // check main thread id
                if (_mainThreadId == 0) {
                    throw new InvalidOperationException(
                        "sync scheduler is not initialized! call Initialize() in app entry method");
                }

                // Must be set on the thread that called Initialize, typically with
                // FromCurrentSynchronizationContext on the UI thread.
                if (Thread.CurrentThread.ManagedThreadId != _mainThreadId) {
                    throw new InvalidOperationException(
                        "sync scheduler should be initialized in the main thread!");
                }
                _syncScheduler = value;
            }
        }
    }
}
