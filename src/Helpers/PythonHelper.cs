/*
 * Probes for Python and Conda by launching their --version commands in hidden processes with
 * redirected output, and returns the trimmed version text or null. Each probe treats any text on
 * standard error as failure. Every failure, including a program that cannot be started, becomes
 * null, and the Conda probe also prints the reason to the console.
 */
using System;
using System.Diagnostics;

namespace JP_LPR_Server.Helpers
{
    public static class PythonHelper
    {
        /// <summary>
        /// Get Python Version
        /// </summary>
        public static string GetPythonVersion()
        {
            try
            {
                // Start the Python process to check its version
                var startInfo = new ProcessStartInfo
                {
                    FileName = "python",
                    Arguments = "--version",
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };

                using (var process = Process.Start(startInfo))
                {
                    // Both streams are read to the end before waiting, so the full text is in hand
                    // once the exit is observed.
                    string output = process.StandardOutput.ReadToEnd();
                    string error = process.StandardError.ReadToEnd();
                    process.WaitForExit();

                    // Check if there's an error message, which would indicate Python is not installed
                    if (!string.IsNullOrEmpty(error))
                    {
                        // Thrown only to reach the catch below, so any standard error text yields
                        // null even when a version also appears on standard output.
                        throw new Exception(error);
                    }

                    // Trimming drops the trailing newline from the version line.
                    return output.Trim();
                }
            }
            catch
            {
                return null;
            }
        }

        public static string GetCondaVersion()
        {
            try
            {
                // Start the Conda process to check its version
                var startInfo = new ProcessStartInfo
                {
                    FileName = "cmd.exe",
                    Arguments = "/c conda --version",
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };

                // Going through cmd.exe /c lets the command interpreter resolve conda; when it is
                // absent, cmd reports that on standard error and null follows.
                using (var process = Process.Start(startInfo))
                {
                    string output = process.StandardOutput.ReadToEnd();
                    string error = process.StandardError.ReadToEnd();
                    process.WaitForExit();

                    // Check if there's an error message, which would indicate Conda is not installed
                    if (!string.IsNullOrEmpty(error))
                    {
                        throw new Exception(error);
                    }

                    return output.Trim();
                }
            }
            catch (Exception ex)
            {
                // Unlike the Python probe, this one prints the reason before returning null.
                Console.WriteLine(ex.Message);
            }

            return null;
        }
    }
}
