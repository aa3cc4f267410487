using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using SOLVONEX.SharedLibrary.Extensions;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;

namespace SOLVONEX.SharedLibrary.Helper
{
    /// <summary>
    /// Provides a task scheduler that dedicates a set of threads to running tasks.
    /// </summary>
    public sealed class StaTaskScheduler : TaskScheduler, IDisposable
    {
        #region Private fields

        /// <summary>The collection of tasks to be executed on our custom threads.</summary>
        private BlockingCollection<Task> _tasks;
        /// <summary>The STA threads used by the scheduler.</summary>
        private readonly List<Thread> _threads;

        #endregion

        /// <summary>Initializes a new instance of the StaTaskScheduler class with the specified concurrency level.</summary>
        /// <param name="numberOfThreads">The number of threads that should be created and used by this scheduler.</param>
        public StaTaskScheduler(int numberOfThreads)
        {
            // At least one worker thread is required, otherwise queued tasks would never run.
            if (numberOfThreads < 1) throw new ArgumentOutOfRangeException(nameof(numberOfThreads));

            // Initialize the tasks collection
            _tasks = new BlockingCollection<Task>();

            // Create the threads to be used by this scheduler
            _threads = Enumerable
                .Range(0, numberOfThreads)
                .Select(i =>
                {
                    // Each worker blocks on the shared queue and runs tasks until CompleteAdding
                    // is called and the queue is drained.
                    var t = new Thread(() =>
                    {
                        foreach (Task task in _tasks.GetConsumingEnumerable())
                        {
                            TryExecuteTask(task);
                        }
                    })
                    {
                        // Background threads do not keep the process alive if Dispose is never
                        // called.
                        IsBackground = true
                    };
                    // The apartment state must be set before Start; COM and UI components that
                    // need STA can then be used inside the tasks.
                    t.SetApartmentState(ApartmentState.STA);
                    return t;
                })
                .ToList();

            // Start all of the threads
            _threads.ForEach(t => t.Start());
        }

        #region TaskScheduler implementation

        /// <summary>Gets the maximum concurrency level supported by this scheduler.</summary>
        public override int MaximumConcurrencyLevel => _threads.Count;

        /// <summary>Cleans up the scheduler by indicating that no more tasks will be queued.</summary>
        /// <remarks>This method blocks until all threads successfully shutdown.</remarks>
        public void Dispose()
        {
            // Dispose can be called more than once; the null check makes later calls do nothing.
            if (_tasks != null)
            {
                // Indicate that no new tasks will be coming in
                _tasks.CompleteAdding();
                // Wait for all threads to finish processing tasks
                foreach (Thread t in _threads) t.Join();
                // Cleanup
                _tasks.Dispose();
                // After Dispose, GetScheduledTasks and QueueTask throw NullReferenceException,
                // because _tasks is null.
                _tasks = null;
            }
        }

        /// <summary>Gets an enumerable of the tasks currently scheduled on this scheduler.</summary>
        /// <returns>An enumerable of the tasks currently scheduled.</returns>
        protected override IEnumerable<Task> GetScheduledTasks() => _tasks.ToArray();

        /// <summary>Queues a Task to be executed by this scheduler.</summary>
        /// <param name="task">The task to be executed.</param>
        protected override void QueueTask(Task task) => _tasks.Add(task);

        /// <summary>Provides a hint to the scheduler as to whether the task should be run inline.</summary>
        /// <param name="task">The task to be executed.</param>
        /// <param name="taskWasPreviouslyQueued">Whether the task was previously queued to the scheduler.</param>
        /// <returns>true if the scheduler selected to run the task inline; otherwise, false.</returns>
        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) => Thread.CurrentThread.GetApartmentState() == ApartmentState.STA && TryExecuteTask(task);

        #endregion
    }
}
