using JP_LPR_Server.Base;
using JP_LPR_Server.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace JP_LPR_Server.Tests
{
    public class ServerFolderTests
    {
        private static string VisualStudioStandIn
        {
            get
            {
                return Path.Combine(TestFolders.RepoFolder, "stubs", "VisualStudio", "Common7", "Tools");
            }
        }

        [Fact]
        public void StartUpReadsVersionAndModelUrls()
        {
            string folder = TestFolders.MakeServerFolder();

            Assert.Equal("4.1.2.3", JPLPRServerHelper.GetJPLPRServerVersion(folder));
            Tuple<string, string, string> urls = JPLPRServerHelper.GetModelUrl(folder);
            Assert.Equal("https://models.example.com/jp_ocr_province_v3.onnx", urls.Item1);
            Assert.Equal("https://models.example.com/jp_ocr_hiragana_v2.onnx", urls.Item2);
            Assert.Equal("https://models.example.com/jp_num_model_v5.onnx", urls.Item3);

            Assert.Throws<Exception>(() => JPLPRServerHelper.GetJPLPRServerVersion(TestFolders.NewFolder()));
        }

        [Fact]
        public void FolderChoiceChecksAndSavesFolders()
        {
            string serverFolder = TestFolders.MakeServerFolder();
            string emptyFolder = TestFolders.NewFolder();
            Assert.True(JPLPRServerHelper.IsValidJPLPRServerFolder(serverFolder));
            Assert.False(JPLPRServerHelper.IsValidJPLPRServerFolder(emptyFolder));
            Assert.True(VisualStudioHelper.IsValidVisualStudioCommonToolsFolder(VisualStudioStandIn));
            Assert.False(VisualStudioHelper.IsValidVisualStudioCommonToolsFolder(emptyFolder));

            string saved = LocalStorage.JPLPRServerFolder;
            try
            {
                LocalStorage.JPLPRServerFolder = serverFolder;
                Assert.Equal(serverFolder, LocalStorage.JPLPRServerFolder);
            }
            finally
            {
                LocalStorage.JPLPRServerFolder = saved;
            }
        }

        [Fact]
        public async Task BuildUpdatesVersionBuildsAndZipsRelease()
        {
            string folder = TestFolders.MakeServerFolder();
            JPLPRServerHelper.CheckJPLPRServerPath(folder);
            JPLPRServerHelper.CheckJPLPRServerVersion("4.2.0.1");
            JPLPRServerHelper.CheckJPLPRServerProjectIsOpen();

            JPLPRServerHelper.UpdateJPLPRServerVersion(folder, "4.2.0.1");
            string[] lines = File.ReadAllLines(Path.Combine(folder,
                "ObdeNix.Japan.ImageProcessing.MultiServerManager", "Properties", "AssemblyInfo.cs"));
            Assert.Equal(new[] { "// [assembly: AssemblyFileVersion(\"1.0.0.0\")]", "[assembly: AssemblyVersion(\"4.2.0.1\")]",
                "[assembly: AssemblyFileVersion(\"4.2.0.1\")]", "[assembly: AssemblyTitle(\"4.1.2.3\")]" }, lines);

            List<string> output = new List<string>();
            await VisualStudioHelper.BuildSolutionAsync(VisualStudioStandIn,
                JPLPRServerHelper.GetJPLPRServerSolution(folder), (line) => { lock (output) output.Add(line); });
            Assert.Contains(output, x => x.Contains("Building Release|x64"));

            string zipFile = Path.Combine(TestFolders.NewFolder(), "release.zip");
            await JPLPRServerHelper.CreateReleaseFileAsync(zipFile, folder);
            using (ZipArchive archive = ZipFile.OpenRead(zipFile))
            {
                Assert.Equal(new[] { "MySql.Data.dll", "Newtonsoft.Json.dll", "ObdeNix.CrossSync.exe", "System.Buffers.dll" },
                    archive.Entries.Select(x => x.FullName).OrderBy(x => x, StringComparer.Ordinal));
            }
        }

        [Fact]
        public async Task BuildFailsOnSolutionThatDoesNotBuild()
        {
            string folder = TestFolders.NewFolder();
            File.WriteAllText(Path.Combine(folder, "Broken.sln"), TestFolders.Solution);

            Exception ex = await Assert.ThrowsAsync<Exception>(() =>
                VisualStudioHelper.BuildSolutionAsync(VisualStudioStandIn, Path.Combine(folder, "Broken.sln"), (line) => { }));
            Assert.Contains("exited with code 1", ex.Message);
        }

        [Fact]
        public void BuildChecksRefuseBadVersionAndFolder()
        {
            Assert.Throws<Exception>(() => JPLPRServerHelper.CheckJPLPRServerVersion("4.0.0"));
            Assert.Throws<Exception>(() => JPLPRServerHelper.CheckJPLPRServerVersion("4.0.0.a"));
            string folder = TestFolders.NewFolder();
            Exception ex = Assert.Throws<Exception>(() => JPLPRServerHelper.CheckJPLPRServerPath(folder));
            Assert.Equal("Invalid JP LPR Server Folder: " + folder, ex.Message);
        }
    }
}
