using System;
using System.Threading.Tasks;

namespace DriverDistributor.Common.Services
{
    public static class CommonUtility
    {
        public static bool Is64Bit => new SystemUtility().Is64Bit;

        /// <summary>
        /// Runs the action off the caller's thread.
        /// </summary>
        public static Task RunVoidTask(Action action)
        {
            return Task.Run(action);
        }
    }
}
