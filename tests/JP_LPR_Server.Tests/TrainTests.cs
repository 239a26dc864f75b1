using JP_LPR_Server.Base;
using JP_LPR_Server.Helpers;
using JP_LPR_Server.Models;
using JP_LPR_Server.ViewModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace JP_LPR_Server.Tests
{
    /// <summary>
    /// One class, so that its tests, which share the per-user MyLabel folder, run one at a time.
    /// </summary>
    public class TrainTests
    {
        [Fact]
        public void TrainWindowKeepsOneDatasetNamePerType()
        {
            foreach (TrainModelTypeEnum type in Enum.GetValues(typeof(TrainModelTypeEnum)))
            {
                new TrainModelViewModel(type);
                string name = SessionStorage.GetDatasetFolderName(type);
                Assert.StartsWith(type.ToString().ToLower() + "_", name);

                new TrainModelViewModel(type);
                Assert.Equal(name, SessionStorage.GetDatasetFolderName(type));
            }
        }

        [Fact]
        public void UploadAlignsImagesIntoDatasetFolder()
        {
            MyLabelHelper.ExtractMyLabel((msg) => { });
            string datasetFolder = MyLabelHelper.CreateDatasetFolder("number_" + Guid.NewGuid(), TrainModelTypeEnum.NUMBER);
            string imageFolder = TestFolders.NewFolder();

            foreach (string name in new[] { "plate1.jpg", "plate2.jpg" })
            {
                File.WriteAllBytes(Path.Combine(imageFolder, name), new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
                TrainImageModel model = new TrainImageModel(Path.Combine(imageFolder, name));
                MyLabelHelper.AlignPlate(model);
                Assert.Equal("Aligned", model.Status);
                Assert.True(File.Exists(Path.Combine(datasetFolder, name)));
            }

            TrainImageModel missing = new TrainImageModel(Path.Combine(imageFolder, "missing.jpg"));
            MyLabelHelper.AlignPlate(missing);
            Assert.StartsWith("Align failed: ", missing.Status);
            Assert.Contains("missing.jpg", missing.Status);
        }

        [Fact]
        public void ExtractMyLabelExtractsShippedZip()
        {
            string[] files = { Path.Combine(MyLabelHelper.MyLabelFolder, "align.js"), Path.Combine(MyLabelHelper.MyLabelFolder, "server.js") };
            foreach (string file in files)
            {
                File.Delete(file);
            }

            List<string> log = new List<string>();
            MyLabelHelper.ExtractMyLabel(log.Add);

            Assert.Equal("MyLabel extracted", log[log.Count - 1]);
            Assert.All(files, (file) => Assert.True(File.Exists(file)));
        }

        [Fact]
        public async Task LabelServerServesImagesAndSavesLabels()
        {
            MyLabelHelper.ExtractMyLabel((msg) => { });
            new TrainModelViewModel(TrainModelTypeEnum.HIRAGANA);
            string datasetFolder = MyLabelHelper.CreateDatasetFolder(SessionStorage.HiraganaDataSetName, TrainModelTypeEnum.HIRAGANA);
            int port = MyLabelHelper.GetFreePort();

            using (Process server = MyLabelHelper.StartMyLabelServer(TrainModelTypeEnum.HIRAGANA, port))
            using (HttpClient client = new HttpClient())
            {
                try
                {
                    string url = "http://127.0.0.1:" + port + "/";
                    HttpResponseMessage saved = await client.PostAsync(url + "labels", new StringContent("{\"a.jpg\":\"sa\"}"));
                    Assert.True(saved.IsSuccessStatusCode);
                    Assert.Contains("\"a.jpg\": \"sa\"", File.ReadAllText(Path.Combine(datasetFolder, "labels.json")));

                    string page = await client.GetStringAsync(url + "?images=a.jpg,b.jpg");
                    Assert.Contains("data-name=\"a.jpg\" value=\"sa\"", page);
                    Assert.Contains("data-name=\"b.jpg\" value=\"\"", page);
                }
                finally
                {
                    server.Kill();
                }
            }
        }
    }
}
