using System;
using System.Runtime.InteropServices;

namespace DriverDistributor.Common.Services
{
    /// <summary>
    /// Facts about the machine the program runs on.
    /// </summary>
    public class SystemUtility
    {
        /// <summary>
        /// The operating system is x64.
        /// </summary>
        public bool Is64Bit => RuntimeInformation.OSArchitecture == Architecture.X64;

        /// <summary>
        /// The operating system is ARM64.
        /// </summary>
        public bool IsArm => RuntimeInformation.OSArchitecture == Architecture.Arm64;

        /// <summary>
        /// The path with its environment variables (%windir%) expanded.
        /// </summary>
        public string ExpandFile(string path)
        {
            return Environment.ExpandEnvironmentVariables(path);
        }
    }
}
