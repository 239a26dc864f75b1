/*
 * Checks for the CUDA compiler by running nvcc --version in a hidden process, and returns its
 * standard output when that output names the CUDA compilation tools, otherwise null.
 */
using System;
using System.Diagnostics;

namespace JP_LPR_Server.Helpers
{
    public static class CudaHelper
    {
        public static string GetCudaVersion()
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = "nvcc",
                    Arguments = "--version",
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };

                using (Process process = new Process())
                {
                    process.StartInfo = startInfo;
                    process.Start();

                    string output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();

                    // The whole multi-line banner is printed and returned, not just a version
                    // number; empty or other output falls through to null.
                    if (!string.IsNullOrEmpty(output) && output.Contains("Cuda compilation tools"))
                    {
                        Console.WriteLine("CUDA version: " + output);
                        return output;
                    }
                }
            }
            catch (Exception ex)
            {
                // A launch failure, such as nvcc not being found, lands here and also yields null.
                Console.WriteLine("Error checking CUDA installation: " + ex.Message);
            }

            return null;
        }
    }
}
