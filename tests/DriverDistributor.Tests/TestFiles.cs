/*
 * Gives each test its own scratch folder, deleted on Dispose. It also places executable shell
 * scripts in a Utils folder beside the test assembly, where the library launches its installer
 * tools. Tools are shared by name, so callers remove them when done.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace DriverDistributor.Tests
{
    /// <summary>
    /// Small files the tests write: a scratch folder per test, and shell scripts placed where the
    /// library looks for its installer tools (Utils/ beside the assembly).
    /// </summary>
    internal sealed class TestFiles : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps tests from sharing a folder.
        /// </summary>
        public string Root { get; } = Path.Combine(Path.GetTempPath(), "dd-tests", Guid.NewGuid().ToString("N"));

        public TestFiles()
        {
            Directory.CreateDirectory(Root);
        }

        public string Write(string relativePath, string text)
        {
            var path = Path.Combine(Root, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Line breaks become CRLF in every written file.
            File.WriteAllText(path, text.Replace("\n", "\r\n"));
            return path;
        }

        public static string ToolPath(string name)
        {
            return Path.Combine(Path.GetDirectoryName(typeof(TestFiles).Assembly.Location), "Utils", name);
        }

        public static void PlaceTool(string name, string shellBody)
        {
            var path = ToolPath(name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "#!/bin/sh\n" + shellBody + "\n");
            // chmod marks the script executable so it can be started directly, which needs a host
            // that has chmod.
            Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
        }

        public static void RemoveTool(string name)
        {
            File.Delete(ToolPath(name));
        }

        public void Dispose()
        {
            // A folder still in use is left behind rather than failing the test.
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }
}
