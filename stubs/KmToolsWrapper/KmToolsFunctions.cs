// Stand-in for the maker's KmToolsWrapper.KmToolsFunctions (its wrapper of the installer tools),
// which is not available here. It runs the tool at the path it is given with the command as the
// arguments, waits, and hands back the exit code and the standard output. Where the tool is
// absent the call fails as a process start fails.
using System;
using System.Diagnostics;

namespace KmToolsWrapper
{
    public class KmToolsFunctions
    {
        private readonly string _toolPath;
        private Process _process;

        public KmToolsFunctions(string toolPath, string name)
        {
            _toolPath = toolPath;
        }

        /// <summary>Runs the command; output gets the standard output, one line an entry.</summary>
        public int ProcessCommand(string command, ref string[] output)
        {
            string text = null;
            int exitCode = ProcessCommand(command, ref text);
            output = text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            return exitCode;
        }

        /// <summary>Runs the command; output gets the standard output as one text.</summary>
        public int ProcessCommand(string command, ref string output)
        {
            Clean();
            _process = Process.Start(new ProcessStartInfo(_toolPath, command)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true,
            });
            output = _process.StandardOutput.ReadToEnd();
            _process.WaitForExit();
            return _process.ExitCode;
        }

        /// <summary>Releases the process of the last command.</summary>
        public void Clean()
        {
            _process?.Dispose();
            _process = null;
        }
    }
}
