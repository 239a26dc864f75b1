using JP_LPR_Server.Base;
using JP_LPR_Server.Models;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;

namespace JP_LPR_Server.Helpers
{
    /// <summary>
    /// MyLabel is the Node.js labelling tool shipped beside the exe as MyLabel.zip and extracted
    /// into a per-user folder.
    /// </summary>
    public static class MyLabelHelper
    {
        public static readonly string MyLabelFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "JP_LPR_Server", "MyLabel");

        private static string _datasetFolder;

        /// <summary>
        /// Get NodeJS Version, or null when node cannot start
        /// </summary>
        public static string GetNodeJSVersion()
        {
            try
            {
                var startInfo = new ProcessStartInfo
                {
                    FileName = "node",
                    Arguments = "--version",
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };

                using (var process = Process.Start(startInfo))
                {
                    string output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    return output.Trim();
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Runs in a fire-and-forget task, so every failure goes to the log instead of being thrown.
        /// </summary>
        public static void ExtractMyLabel(Action<string> log)
        {
            try
            {
                if (File.Exists(Path.Combine(MyLabelFolder, "server.js")))
                {
                    log("MyLabel is ready at " + MyLabelFolder);
                    return;
                }

                log("Extracting MyLabel to " + MyLabelFolder + "...");
                ZipFile.ExtractToDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MyLabel.zip"), MyLabelFolder);
                log("MyLabel extracted");
            }
            catch (Exception ex)
            {
                log("Extract MyLabel failed: " + ex.Message);
            }
        }

        public static string CreateDatasetFolder(string datasetName, TrainModelTypeEnum type)
        {
            _datasetFolder = GetDatasetFolder(datasetName, type);
            Directory.CreateDirectory(_datasetFolder);
            return _datasetFolder;
        }

        /// <summary>
        /// Returns when the aligner has finished, with Status set to its result.
        /// </summary>
        public static void AlignPlate(TrainImageModel model)
        {
            try
            {
                var startInfo = new ProcessStartInfo
                {
                    FileName = "node",
                    Arguments = Quote(Path.Combine(MyLabelFolder, "align.js")) + " " + Quote(model.ImagePath) + " " + Quote(_datasetFolder),
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };

                using (var process = Process.Start(startInfo))
                {
                    string error = process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    model.Status = process.ExitCode == 0 ? "Aligned" : "Align failed: " + error.Trim();
                }
            }
            catch (Exception ex)
            {
                model.Status = "Align failed: " + ex.Message;
            }
        }

        public static int GetFreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Starts MyLabel's server for the type's dataset folder and returns once it listens.
        /// </summary>
        public static Process StartMyLabelServer(TrainModelTypeEnum type, int port)
        {
            var startInfo = new ProcessStartInfo
            {
                FileName = "node",
                Arguments = Quote(Path.Combine(MyLabelFolder, "server.js")) + " "
                    + Quote(GetDatasetFolder(SessionStorage.GetDatasetFolderName(type), type)) + " " + port,
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };

            Process process = Process.Start(startInfo);
            if (process.StandardOutput.ReadLine() == null)
            {
                throw new Exception("MyLabel server stopped before it started listening.");
            }
            return process;
        }

        private static string GetDatasetFolder(string datasetName, TrainModelTypeEnum type)
        {
            return Path.Combine(MyLabelFolder, "datasets", type.ToString().ToLower(), datasetName);
        }

        private static string Quote(string argument)
        {
            return "\"" + argument + "\"";
        }
    }
}
