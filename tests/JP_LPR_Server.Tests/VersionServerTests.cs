/*
 * Starts a Node stub version server on a free port with a new data folder and waits for its first
 * output line. It then drives VersionServerHelper through fetching groups, uploading a release
 * zip, pushing a version and checking the stub's versions.json, and finally checks that a version
 * with an empty name is rejected.
 */
using JP_LPR_Server.Helpers;
using JP_LPR_Server.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace JP_LPR_Server.Tests
{
    public class VersionServerTests
    {
        [Fact]
        public async Task PushUploadsReleaseAndPublishesVersion()
        {
            string dataFolder = TestFolders.NewFolder();
            int port = MyLabelHelper.GetFreePort();
            var startInfo = new ProcessStartInfo
            {
                FileName = "node",
                Arguments = "\"" + Path.Combine(TestFolders.RepoFolder, "stubs", "version-server", "server.js") + "\" " + port + " \"" + dataFolder + "\"",
                RedirectStandardOutput = true,
                UseShellExecute = false
            };

            using (Process server = Process.Start(startInfo))
            {
                try
                {
                    // Reading one line blocks until the stub writes to stdout, which the test
                    // takes as the sign that it is listening before any request is sent.
                    Assert.NotNull(server.StandardOutput.ReadLine());
                    string url = "http://127.0.0.1:" + port + "/";

                    List<GroupModel> groups = await VersionServerHelper.GetGroupsAsync(url);
                    // The sequences are compared element by element, so the group order returned
                    // by the stub must match.
                    Assert.Equal(new[] { "Beta testers", "All customers" }, groups.Select(x => x.name));

                    string releaseFile = Path.Combine(TestFolders.NewFolder(), "JP_LPR_Server_4.2.0.1.zip");
                    File.WriteAllText(releaseFile, "release");
                    VersionModel version = new VersionModel("4.2.0.1") { local_file_path = releaseFile };
                    version.SetGroups(groups);
                    version.file_path = await VersionServerHelper.UploadFileAsync(url, version.local_file_path);

                    VersionModel pushed = await VersionServerHelper.PushVersionAsync(url, version);
                    // The data folder starts empty, so the first pushed version is expected to get
                    // id 1.
                    Assert.Equal(1, pushed.id);
                    string versions = File.ReadAllText(Path.Combine(dataFolder, "versions.json"));
                    Assert.Contains("\"name\": \"Cross Sync 4.2.0.1\"", versions);
                    Assert.Contains("\"file_path\": \"" + version.file_path + "\"", versions);
                    // The client-only local path must not reach the server's stored JSON.
                    Assert.DoesNotContain("local_file_path", versions);

                    version.name = "";
                    Exception ex = await Assert.ThrowsAsync<Exception>(() => VersionServerHelper.PushVersionAsync(url, version));
                    Assert.Contains("Version name is required", ex.Message);
                }
                finally
                {
                    // The kill is in finally so that a failed assertion does not leave the node
                    // process running.
                    server.Kill();
                }
            }
        }
    }
}
