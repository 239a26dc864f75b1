/*
 * Works on the server solution's source folder for a release. A folder counts as valid when it
 * holds the .sln file and the MultiServerManager AssemblyInfo.cs, and the file version is read
 * from and rewritten in that AssemblyInfo.cs. Three model download URLs are pulled out of
 * Global.cs by matching source lines, and four built files from the x64 Release output are zipped.
 * MainViewModel runs the checks first, then the version update, the build and finally the zip, and
 * it reads the version and URLs at startup and whenever a folder is chosen.
 */
using JP_LPR_Server.Base;
using JP_LPR_Server.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace JP_LPR_Server.Helpers
{
    public static class JPLPRServerHelper
    {
        public static Task CreateReleaseFileAsync(string zipFileName, string jpLPRServerFolder)
        {
            // The zip runs on a thread-pool thread so the awaiting UI stays responsive; an
            // exception from it surfaces where the returned task is awaited.
            return Task.Run(() =>
            {
                ZipFileHelper.Zip(new string[]
                {
                    CombineReleaseFilePath(jpLPRServerFolder, "MySql.Data.dll"),
                    CombineReleaseFilePath(jpLPRServerFolder, "Newtonsoft.Json.dll"),
                    CombineReleaseFilePath(jpLPRServerFolder, "ObdeNix.CrossSync.exe"),
                    CombineReleaseFilePath(jpLPRServerFolder, "System.Buffers.dll"),
                }, zipFileName);
            });
        }

        private static string CombineReleaseFilePath(string jpLPRServerFolder, string fileName)
        {
            // For folder F and System.Buffers.dll this gives F\bin\x64\Release\System.Buffers.dll;
            // the path is built, not checked.
            return Path.Combine(jpLPRServerFolder, "bin", "x64", "Release", fileName);
        }

        public static string GetJPLPRServerVersion(string jpLPRServerFolder)
        {
            string jpLprServerVersionFile = Path.Combine(jpLPRServerFolder,
                "ObdeNix.Japan.ImageProcessing.MultiServerManager", "Properties", "AssemblyInfo.cs");

            if (File.Exists(jpLprServerVersionFile))
            {
                string[] lines = File.ReadAllLines(jpLprServerVersionFile);
                foreach (string item in lines)
                {
                    // The first line that mentions the AssemblyFileVersion attribute and does not
                    // start with // is used.
                    if (item.Contains("assembly: AssemblyFileVersion(")
                        && !item.StartsWith("//"))
                    {
                        return item.Split('"')[1];
                    }
                }
            }

            // Reached both when the file is missing and when no line matches.
            throw new Exception("JP LPR Server version not found in AssemblyInfo.cs file.");
        }

        public static void UpdateJPLPRServerVersion(string jpLPRServerFolder, string newVersion)
        {
            // This throws if no current version is found, and an unchanged version leaves the file
            // untouched.
            string curVersion = GetJPLPRServerVersion(jpLPRServerFolder);
            if (curVersion == newVersion)
            {
                //Do not need to update
                return;
            }

            string jpLprServerVersionFile = Path.Combine(jpLPRServerFolder,
                "ObdeNix.Japan.ImageProcessing.MultiServerManager", "Properties", "AssemblyInfo.cs");

            string[] lines = File.ReadAllLines(jpLprServerVersionFile);
            List<string> newLines = new List<string>();
            foreach (string item in lines)
            {
                string newLine = item;
                if (
                    (item.Contains("[assembly: AssemblyVersion(") && !item.StartsWith("//"))
                    || item.Contains("[assembly: AssemblyFileVersion(")
                    )
                {
                    newLine = item.Replace(curVersion, newVersion);
                }
                newLines.Add(newLine);
            }

            File.WriteAllLines(jpLprServerVersionFile, newLines);
        }

        public static Tuple<string, string, string> GetModelUrl(string folder)
        {
            string globalFile = Path.Combine(folder, "ObdeNix.Japan.ImageProcessing.UserControls", "Global.cs");
            if (!File.Exists(globalFile))
            {
                throw new Exception("JP LPR Server Global.cs not found in folder " + folder + ".");
            }

            string[] lines = File.ReadAllLines(globalFile);

            // A key with no matching line stays empty, and a later match for the same key
            // overwrites an earlier one.
            string provinceUrl = "";
            string hiraganaUrl = "";
            string numberUrl = "";

            foreach (string item in lines)
            {
                // The three keys are tried in this order, so a line holding more than one key only
                // counts for the first.
                if (item.Trim().StartsWith("new AIModelInfo(\"https:") && item.Contains("jp_ocr_province_"))
                {
                    // The URL starts at index 17, just past the quote that ends the matched
                    // prefix, and stops before the first quote at or after index 50. A closing
                    // quote at index 90 gives the 73 characters from 17 to 89. If no quote is
                    // found there, IndexOf returns -1 and Substring throws.
                    int endIndex = item.Trim().IndexOf("\"", 50);
                    provinceUrl = item.Trim().Substring(17, endIndex - 17);
                }
                else if (item.Trim().StartsWith("new AIModelInfo(\"https:") && item.Contains("jp_ocr_hiragana_"))
                {
                    int endIndex = item.Trim().IndexOf("\"", 50);
                    hiraganaUrl = item.Trim().Substring(17, endIndex - 17);
                }
                else if (item.Trim().StartsWith("new AIModelInfo(\"https:") && item.Contains("jp_num_model_"))
                {
                    int endIndex = item.Trim().IndexOf("\"", 50);
                    numberUrl = item.Trim().Substring(17, endIndex - 17);
                }
            }

            return new Tuple<string, string, string>(provinceUrl, hiraganaUrl, numberUrl);
        }

        public static void CheckJPLPRServerProjectIsOpen()
        {
            string project = "ObdeNix.Japan.ImageProcessing";
            bool isOpen = VisualStudioChecker.IsProjectOpenInVisualStudio(project);
            if (isOpen)
            {
                // Throwing makes the caller's try block stop the build before anything is changed.
                throw new Exception("Project '" + project + "' is currently open in Visual Studio. Please close project to continue build");
            }
        }

        public static void CheckJPLPRServerVersion(string jpLPRServerVersion)
        {
            string[] versionParts = jpLPRServerVersion.Split('.');
            if (versionParts.Length != 4)
            {
                throw new Exception("Invalid JP LPR Server Version. Ex: 4.0.0.0");
            }

            foreach (var part in versionParts)
            {
                if (!int.TryParse(part, out _))
                {
                    throw new Exception("Invalid JP LPR Server Version. Ex: 4.0.0.0");
                }
            }
        }

        public static void CheckJPLPRServerPath(string jpLPRServerFolder)
        {
            if (!IsValidJPLPRServerFolder(jpLPRServerFolder))
            {
                throw new Exception("Invalid JP LPR Server Folder: " + jpLPRServerFolder);
            }
        }

        public static bool IsValidJPLPRServerFolder(string folder)
        {
            string jpLprServerVersionFile = Path.Combine(folder,
                "ObdeNix.Japan.ImageProcessing.MultiServerManager", "Properties", "AssemblyInfo.cs");

            string jpLPRServerSolutionFile = Path.Combine(folder, "ObdeNix.Japan.ImageProcessing.sln");

            // Both marker files must exist.
            if (File.Exists(jpLprServerVersionFile)
                && File.Exists(jpLPRServerSolutionFile))
            {
                return true;
            }

            return false;
        }

        public static string GetJPLPRServerSolution(string jpLPRServerFolder)
        {
            string jpLPRServerSolutionFile = Path.Combine(jpLPRServerFolder, "ObdeNix.Japan.ImageProcessing.sln");
            if (File.Exists(jpLPRServerSolutionFile))
            {
                return jpLPRServerSolutionFile;
            }

            throw new Exception("JP LPR Server solution not found in folder " + jpLPRServerFolder + ".");
        }
    }
}
