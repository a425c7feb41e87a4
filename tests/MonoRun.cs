/*
 * Helpers for tests that need files or processes. NewFolder makes a fresh folder under the temp
 * directory, and Run starts an exe under mono in a given working folder with extra environment
 * variables, returning all it printed.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Tests
{
    /// <summary>
    /// Runs one of the console programs under Mono, as the README starts it, in a folder of the test's own.
    /// </summary>
    static class MonoRun
    {
        public static string NewFolder()
        {
            // A random name keeps parallel tests out of each other's folders.
            string folder = Path.Combine(Path.GetTempPath(), "obrotro-tests", Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string Run(string exe, string folder, IDictionary<string, string> env, params string[] args)
        {
            // The exe is resolved against the test assembly's folder; an absolute path passed in
            // is returned as is by Path.Combine.
            var psi = new ProcessStartInfo("mono")
            {
                Arguments = "\"" + Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, exe) + "\" " + string.Join(" ", args),
                WorkingDirectory = folder,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // MONO_IOMAP=all has Mono tolerate case and backslash differences in paths.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            if (env != null)
                foreach (var pair in env)
                    psi.EnvironmentVariables[pair.Key] = pair.Value;
            using (var process = Process.Start(psi))
            {
                // Stderr is read asynchronously while stdout is read to the end, so a child
                // filling one pipe does not block while the test waits on the other.
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // Stdout comes first, then stderr, not interleaved.
                return output + error.Result;
            }
        }
    }
}
