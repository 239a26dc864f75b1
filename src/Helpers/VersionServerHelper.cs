using JP_LPR_Server.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace JP_LPR_Server.Helpers
{
    /// <summary>
    /// Client of the version server: GET groups, POST files?name=, POST versions.
    /// </summary>
    public static class VersionServerHelper
    {
        private static readonly HttpClient _client = new HttpClient();

        public static async Task<List<GroupModel>> GetGroupsAsync(string serverUrl)
        {
            HttpResponseMessage response = await _client.GetAsync(CombineUrl(serverUrl, "groups"));
            return JsonConvert.DeserializeObject<List<GroupModel>>(await ReadAsync(response));
        }

        /// <summary>
        /// Returns the file_path under which the server stored the file.
        /// </summary>
        public static async Task<string> UploadFileAsync(string serverUrl, string filePath)
        {
            ByteArrayContent content = new ByteArrayContent(File.ReadAllBytes(filePath));
            HttpResponseMessage response = await _client.PostAsync(
                CombineUrl(serverUrl, "files?name=" + Uri.EscapeDataString(Path.GetFileName(filePath))), content);
            return (string)JObject.Parse(await ReadAsync(response))["file_path"];
        }

        public static async Task<VersionModel> PushVersionAsync(string serverUrl, VersionModel version)
        {
            StringContent content = new StringContent(JsonConvert.SerializeObject(version), Encoding.UTF8, "application/json");
            HttpResponseMessage response = await _client.PostAsync(CombineUrl(serverUrl, "versions"), content);
            return JsonConvert.DeserializeObject<VersionModel>(await ReadAsync(response));
        }

        private static string CombineUrl(string serverUrl, string path)
        {
            return serverUrl.TrimEnd('/') + "/" + path;
        }

        /// <summary>
        /// Throws with the server's reason when it refuses.
        /// </summary>
        private static async Task<string> ReadAsync(HttpResponseMessage response)
        {
            string body = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception("Version server refused (" + (int)response.StatusCode + "): " + body);
            }
            return body;
        }
    }
}
