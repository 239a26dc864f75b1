using System;
using System.IO;

namespace JP_LPR_Server.Tests
{
    /// <summary>
    /// Folders the tests make: a JP LPR Server source folder with a small solution whose Rebuild
    /// writes the four release files.
    /// </summary>
    public static class TestFolders
    {
        public const string Solution =
            "Microsoft Visual Studio Solution File, Format Version 12.00\n" +
            "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"Server\", \"Server.proj\", \"{A1B2C3D4-0000-0000-0000-000000000001}\"\n" +
            "EndProject\nGlobal\n" +
            "\tGlobalSection(SolutionConfigurationPlatforms) = preSolution\n\t\tRelease|x64 = Release|x64\n\tEndGlobalSection\n" +
            "\tGlobalSection(ProjectConfigurationPlatforms) = postSolution\n" +
            "\t\t{A1B2C3D4-0000-0000-0000-000000000001}.Release|x64.ActiveCfg = Release|x64\n" +
            "\t\t{A1B2C3D4-0000-0000-0000-000000000001}.Release|x64.Build.0 = Release|x64\n" +
            "\tEndGlobalSection\nEndGlobal\n";

        public static string RepoFolder
        {
            get
            {
                string folder = AppDomain.CurrentDomain.BaseDirectory;
                while (!Directory.Exists(Path.Combine(folder, "stubs")))
                {
                    folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
                }
                return folder;
            }
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "jplpr_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string MakeServerFolder()
        {
            string folder = NewFolder();
            string properties = Path.Combine(folder, "ObdeNix.Japan.ImageProcessing.MultiServerManager", "Properties");
            Directory.CreateDirectory(properties);
            File.WriteAllText(Path.Combine(properties, "AssemblyInfo.cs"),
                "// [assembly: AssemblyFileVersion(\"1.0.0.0\")]\n" +
                "[assembly: AssemblyVersion(\"4.1.2.3\")]\n" +
                "[assembly: AssemblyFileVersion(\"4.1.2.3\")]\n" +
                "[assembly: AssemblyTitle(\"4.1.2.3\")]\n");

            string userControls = Path.Combine(folder, "ObdeNix.Japan.ImageProcessing.UserControls");
            Directory.CreateDirectory(userControls);
            File.WriteAllText(Path.Combine(userControls, "Global.cs"),
                "    new AIModelInfo(\"https://models.example.com/jp_ocr_province_v3.onnx\", 1),\n" +
                "    new AIModelInfo(\"https://models.example.com/jp_ocr_hiragana_v2.onnx\", 2),\n" +
                "    new AIModelInfo(\"https://models.example.com/jp_num_model_v5.onnx\", 3),\n");

            File.WriteAllText(Path.Combine(folder, "ObdeNix.Japan.ImageProcessing.sln"), Solution);
            File.WriteAllText(Path.Combine(folder, "Server.proj"),
                "<Project><Target Name=\"Rebuild\">" +
                "<Message Importance=\"high\" Text=\"Building $(Configuration)|$(Platform)\" />" +
                "<MakeDir Directories=\"bin/x64/$(Configuration)\" />" +
                "<Touch AlwaysCreate=\"true\" Files=\"bin/x64/$(Configuration)/MySql.Data.dll;bin/x64/$(Configuration)/Newtonsoft.Json.dll;" +
                "bin/x64/$(Configuration)/ObdeNix.CrossSync.exe;bin/x64/$(Configuration)/System.Buffers.dll\" />" +
                "</Target></Project>");
            return folder;
        }
    }
}
