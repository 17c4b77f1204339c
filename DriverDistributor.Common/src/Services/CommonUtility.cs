/*
 * Static helpers: a 64-bit check that builds a new SystemUtility on every read, and queueing an
 * action onto the caller's synchronization context.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DriverDistributor.Common.Services
{
    public static class CommonUtility
    {
        public static bool Is64Bit => new SystemUtility().Is64Bit;

        /// <summary>
        /// Runs the action on the caller's synchronization context.
        /// </summary>
        public static Task RunVoidTask(Action action)
        {
            return Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
