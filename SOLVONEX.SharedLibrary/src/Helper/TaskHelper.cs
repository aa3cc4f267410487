using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore.Storage;

namespace SOLVONEX.SharedLibrary.Helper
{
    /// <summary>
    /// Provides asynchronous execution for advanced scenarios (e.g. completed action)
    /// </summary>
    public static class TaskHelper
    {
        /// <summary>
        /// Example: 8 logical processors give (int)(8 * 1.5) = 12; the fraction is cut off, so 3
        /// processors give 4.
        /// </summary>
        public static int MaximumParallelQueryTasks = (int) (Environment.ProcessorCount*1.5);

        /// <summary>
        /// Creates and starts a new task
        /// using an action and completing it using a callback - all operations are performed in an asynchronous manner
        /// </summary>
        /// <param name="asyncAction">Async action to perform (e.g. Process.Start())</param>
        /// <param name="completedAction">Action to perform when the execution is completed</param>
        /// <param name="targetScheduler">Target Scheduler</param>
        /// <returns>The task</returns>
        public static Task ExecuteAsync(Action asyncAction, Action completedAction = null,
            TaskScheduler targetScheduler = null) {
            { if (asyncAction == null) throw new ArgumentNullException(nameof(asyncAction)); }
          
            // execute the async action 
            var t = ExecuteAsync(new object(), (a) =>
            {
                // A dummy object stands in for the argument, because the general overload rejects
                // a null argument.
                asyncAction();
                return a;
            }, (a, r) =>
            {
                // completedAction is optional here; it runs on the target scheduler, which
                // defaults to the UI scheduler.
                completedAction?.Invoke();
            }
            , targetScheduler);
            return t;
        }

         /// <summary>
        /// Creates and starts a new task
        /// using an action <see cref="asyncAction"/> and completing it using a callback - all operations are performed in an asynchronous manner
        /// </summary>
        /// <typeparam name="TResult">The returned result</typeparam>
        /// <param name="asyncAction">Async action to perform (e.g. Dispatcher.BeginInvoke())</param>
        /// <param name="completedAction">Action to perform when the execution is completed</param>
        /// <param name="targetScheduler">Target Scheduler</param>
        /// <returns>The task</returns>
        public static Task ExecuteAsync<TResult>(Func<TResult> asyncAction, Action<TResult> completedAction, TaskScheduler targetScheduler = null)
        {
            { if (asyncAction == null) throw new ArgumentNullException(nameof(asyncAction)); }
            { if (completedAction == null) throw new ArgumentNullException(nameof(completedAction)); }

            // The callback must not be null; the result is handed to it on the target scheduler.
            return ExecuteAsync(new object(), (a) => asyncAction(), (a, r) => completedAction(r), targetScheduler);
        }

        /// <summary>
        /// Creates and starts a new task
        /// using an action <see cref="asyncAction"/> and its <see cref="argument"/> and completing it using a callback - all operations are performed in an asynchronous manner
        /// </summary>
        /// <typeparam name="TResult">The returned result</typeparam>
        /// <typeparam name="TArgument">The accepted argument type</typeparam>
        /// <param name="argument">Async action's argument</param>
        /// <param name="asyncAction">Async action to perform (e.g. MailMessage.Send())</param>
        /// <param name="completedAction">Action to perform when the execution is completed</param>
        /// <param name="targetScheduler">Target Scheduler</param>
        /// <returns>The task</returns>
        /// <example>This example shows how to send a mail message asynchronously
        /// <code>
        /// var fromAddress = new MailAddress("test1@mydomain.example", "From User");
        /// var toAddress = new MailAddress("test2@mydomain.example", "To User");
        /// const string subject = "My email subject";
        /// const string body = "My email body";
        /// TaskHelper.ExecuteAsync(new MailMessage(fromAddress, toAddress), m => {
        ///     var client = new SmtpClient();
        ///     client.SendCompleted += (s, e) => Message.Text = "Message sent";
        ///     client.SendAsync(m, new object());
        /// });
        /// </code>
        /// </example>
        public static Task ExecuteAsync<TResult, TArgument>(TArgument argument, Func<TArgument, TResult> asyncAction, Action<TResult> completedAction, TaskScheduler targetScheduler = null)
        {
            // A null argument is rejected, so value-type arguments are always accepted, but a null
            // reference never is.
            if (argument == null) throw new ArgumentNullException(nameof(argument));
            if (asyncAction == null) throw new ArgumentNullException(nameof(asyncAction));
            if (completedAction == null) throw new ArgumentNullException(nameof(completedAction));
            
            // The argument is dropped before the callback is invoked.
            return ExecuteAsync(argument, asyncAction, (a, r) => completedAction(r), targetScheduler);
        }

        /// <summary>
        /// Creates and starts a new task
        /// using an action <see cref="asyncAction"/> and its <see cref="argument"/> and completing it using a callback - all operations are performed in an asynchronous manner
        /// </summary>
        /// <typeparam name="TResult">The returned result</typeparam>
        /// <typeparam name="TArgument">The accepted argument type</typeparam>
        /// <param name="argument">Async action's argument</param>
        /// <param name="asyncAction">Async action to perform (e.g. MailMessage.Send())</param>
        /// <param name="completedAction">Action to perform when the execution is completed</param>
        /// <param name="targetScheduler">Target Scheduler</param>
        /// <returns>The task</returns>
        /// <example>This example shows how to send a mail message asynchronously
        /// <code>
        /// var fromAddress = new MailAddress("test1@mydomain.example", "From User");
        /// var toAddress = new MailAddress("test2@mydomain.example", "To User");
        /// const string subject = "My email subject";
        /// const string body = "My email body";
        /// TaskHelper.ExecuteAsync(new MailMessage(fromAddress, toAddress), m => {
        ///     var client = new SmtpClient();
        ///     client.SendCompleted += (s, e) => Message.Text = "Message sent";
        ///     client.SendAsync(m, new object());
        /// });
        /// </code>
        /// </example>
        public static async Task ExecuteAsync<TResult, TArgument>(TArgument argument, Func<TArgument, TResult> asyncAction, Action<TArgument, TResult> completedAction, TaskScheduler targetScheduler = null)
        {
            if (argument == null) throw new ArgumentNullException(nameof(argument));
            if (asyncAction == null) throw new ArgumentNullException(nameof(asyncAction));
            if (completedAction == null) throw new ArgumentNullException(nameof(completedAction));

            // When no scheduler is given, the callback goes to the UI scheduler; if SyncScheduler
            // was never set, the continuation fails with a null scheduler.
            if(targetScheduler==null)
                targetScheduler = StaticSyncContext.SyncScheduler;

            TArgument arg = argument;

            // The work runs on the thread pool and the callback runs on the target scheduler, in
            // that order.
            await Task.Run(() => {
                TResult result = asyncAction(arg);
                return Tuple.Create(arg, result);
            }).ContinueWith(task => {
                // If asyncAction threw, task.Result rethrows it as an AggregateException here, and
                // the callback is not called.
                completedAction(task.Result.Item1, task.Result.Item2);
            }, Task.Factory.CancellationToken, TaskContinuationOptions.None,
                targetScheduler);

        }

        /// <summary>
        /// Creates and starts a new synchonous task using the UI scheduler
        /// </summary>
        /// <param name="syncAction">Sync action to perform</param>
        /// <returns>The task</returns>
        public static async Task ExecuteSync(Action syncAction) {
            if (syncAction == null) throw new ArgumentNullException(nameof(syncAction));

            // Runs the action on the UI scheduler; awaiting it from the UI thread without yielding
            // would deadlock.
            await Task.Factory.StartNew(syncAction, Task.Factory.CancellationToken, TaskCreationOptions.None, StaticSyncContext.SyncScheduler);
        }
    }
}
