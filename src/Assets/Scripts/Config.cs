using System;
using System.Collections.Generic;
using System.IO;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts
{
    public class Config
    {
        public const string ConfigFilename = "config.json";

        private const string EnvPrefix = "RCG_";

        private static Config _current;

        public string sdAddress;
        public string feAddress;
        public string usAddress;
        public string cdnAddress;
        public string osAddress;
        public string serverEnvironment;
        public string serverRegion;
        public string versionOverride;
        public bool logWebRequests;
        public int networkConsoleLogLevel = 1;
        public bool debugSoloInLocal;
        public bool forceBetaManager;
        public bool useLocalizationForNews;
        public bool noDebugInfo;
        public bool enableFPSMonitorForAll;

        public static Config getCurrent()
        {
            return _current;
        }

        public static void setCurrent(Config config)
        {
            _current = config;
        }

        public static string GetConfigFilePath()
        {
            return Path.Combine(Application.persistentDataPath, ConfigFilename);
        }

        public void ParseEnvironmentVariables()
        {
            var settings = new Dictionary<string, string>();
            foreach (string name in GetSettingNames())
            {
                string value = Environment.GetEnvironmentVariable(EnvPrefix + ToEnvironmentName(name));
                if (!string.IsNullOrEmpty(value))
                {
                    settings[name] = value;
                }
            }
            Apply(settings);
        }

        public void ReadFromFile()
        {
            string path = GetConfigFilePath();
            if (!File.Exists(path))
            {
                return;
            }
            try
            {
                fsData data = fsJsonParser.Parse(File.ReadAllText(path));
                var settings = new Dictionary<string, string>();
                foreach (KeyValuePair<string, fsData> entry in data.AsDictionary)
                {
                    if (entry.Value.IsString)
                    {
                        settings[entry.Key] = entry.Value.AsString;
                    }
                    else if (entry.Value.IsBool)
                    {
                        settings[entry.Key] = entry.Value.AsBool.ToString();
                    }
                    else if (entry.Value.IsInt64)
                    {
                        settings[entry.Key] = entry.Value.AsInt64.ToString();
                    }
                }
                Apply(settings);
            }
            catch (Exception ex)
            {
                Debug.LogError("Cannot read the config file " + path + ": " + ex.Message);
            }
        }

        public void PrintData()
        {
            string text = "Config:";
            foreach (string name in GetSettingNames())
            {
                object value = GetType().GetField(name).GetValue(this);
                text += "\n  - " + name + ": " + (value == null ? "(default)" : value.ToString());
            }
            Debug.Log(text);
        }

        private void Apply(Dictionary<string, string> settings)
        {
            foreach (KeyValuePair<string, string> setting in settings)
            {
                var field = GetType().GetField(setting.Key);
                if (field == null || field.IsStatic || field.IsLiteral)
                {
                    Debug.LogWarning("Unknown config setting: " + setting.Key);
                    continue;
                }
                if (field.FieldType == typeof(bool))
                {
                    string value = setting.Value.Trim().ToLower();
                    field.SetValue(this, value == "1" || value == "true" || value == "yes");
                }
                else if (field.FieldType == typeof(int))
                {
                    int value;
                    if (int.TryParse(setting.Value, out value))
                    {
                        field.SetValue(this, value);
                    }
                }
                else
                {
                    field.SetValue(this, setting.Value);
                }
            }
        }

        private static List<string> GetSettingNames()
        {
            var names = new List<string>();
            foreach (var field in typeof(Config).GetFields())
            {
                if (!field.IsStatic && !field.IsLiteral)
                {
                    names.Add(field.Name);
                }
            }
            return names;
        }

        // feAddress -> FE_ADDRESS, enableFPSMonitorForAll -> ENABLE_FPS_MONITOR_FOR_ALL
        private static string ToEnvironmentName(string name)
        {
            string result = string.Empty;
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                bool startsWord = i > 0 && char.IsUpper(c) && (char.IsLower(name[i - 1]) || (i + 1 < name.Length && char.IsLower(name[i + 1])));
                if (startsWord)
                {
                    result += "_";
                }
                result += char.ToUpper(c);
            }
            return result;
        }
    }
}
