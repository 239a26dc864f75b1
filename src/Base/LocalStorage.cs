using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace JP_LPR_Server.Base
{
    /// <summary>
    /// Folders kept across runs in a per-user settings file; each read goes to the file.
    /// </summary>
    public static class LocalStorage
    {
        private static readonly string SettingsFile = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "JP_LPR_Server", "settings.json");

        public static string VisualStudioCommonToolsFolder
        {
            get
            {
                return Get("VisualStudioCommonToolsFolder");
            }
            set
            {
                Set("VisualStudioCommonToolsFolder", value);
            }
        }

        public static string JPLPRServerFolder
        {
            get
            {
                return Get("JPLPRServerFolder");
            }
            set
            {
                Set("JPLPRServerFolder", value);
            }
        }

        private static Dictionary<string, string> Load()
        {
            if (!File.Exists(SettingsFile))
            {
                return new Dictionary<string, string>();
            }

            return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(SettingsFile))
                ?? new Dictionary<string, string>();
        }

        private static string Get(string key)
        {
            string value;
            return Load().TryGetValue(key, out value) && value != null ? value : "";
        }

        private static void Set(string key, string value)
        {
            Dictionary<string, string> settings = Load();
            settings[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile));
            File.WriteAllText(SettingsFile, JsonConvert.SerializeObject(settings, Formatting.Indented));
        }
    }
}
