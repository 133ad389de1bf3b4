// The settings that point the engine stand-in and the game's Config at this machine, and the backend stand-in
// that serves the data folder. Shared by the start program and the tests (tests/, which compile this file too).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Backend;

namespace Boot
{
    public static class LocalServices
    {
        // The backend stand-in's port; when it is not set, a free port is taken.
        public const string BackendPortSetting = "RABBIDS_BACKEND_PORT";

        // Config.ParseEnvironmentVariables reads its settings as RCG_<SETTING>: the address overrides of the services.
        private static readonly string[] AddressSettings = new string[]
        {
            "RCG_SD_ADDRESS", "RCG_FE_ADDRESS", "RCG_US_ADDRESS", "RCG_CDN_ADDRESS", "RCG_OS_ADDRESS"
        };

        // The game's data folder (the one holding data.json), looked for upwards from each folder given; null when none.
        public static string FindDataFolder(params string[] startFolders)
        {
            foreach (string start in startFolders)
            {
                DirectoryInfo folder = new DirectoryInfo(start);
                while (folder != null)
                {
                    string candidate = Path.Combine(folder.FullName, "data");
                    if (File.Exists(Path.Combine(candidate, "data.json")))
                    {
                        return candidate;
                    }
                    folder = folder.Parent;
                }
            }
            return null;
        }

        // The engine stand-in's folders: temporaryCachePath and persistentDataPath under the run folder;
        // dataPath is the data folder (its Resources folder is what Resources.Load reads).
        public static void SetEnginePaths(string runFolder, string dataFolder)
        {
            Environment.SetEnvironmentVariable("UNITY_CACHE_PATH", Path.Combine(runFolder, "cache"));
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_PATH", Path.Combine(runFolder, "persistent"));
            Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dataFolder);
        }

        public static int BackendPort()
        {
            string value = Environment.GetEnvironmentVariable(BackendPortSetting);
            int port;
            if (!string.IsNullOrEmpty(value) && int.TryParse(value, out port))
            {
                return port;
            }
            return FreePort();
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        // The backend stand-in on 127.0.0.1: the data files of the folder and its AssetBundles folder, and the server's
        // part of the profile tasks whose result the client reads back (stubs/Backend.Tasks); the profiles and the
        // acceptance of the legal opt-ins kept under the run folder, for a next start.
        public static BackendServer StartBackend(int port, string dataFolder, string runFolder)
        {
            BackendServer backend = new BackendServer(port, dataFolder, Path.Combine(dataFolder, "AssetBundles"));
            backend.ProfileFolder = Path.Combine(runFolder, "backend");
            ProfileTasks.Register(backend);
            backend.Start();
            return backend;
        }

        // Points every service at the backend through Config's own settings (read by NetworkInitializer); practice
        // matches against the bot are played in the process, as the backend stand-in plays no bot.
        public static void PointConfigAt(BackendServer backend)
        {
            foreach (string setting in AddressSettings)
            {
                Environment.SetEnvironmentVariable(setting, backend.BaseUrl);
            }
            Environment.SetEnvironmentVariable("RCG_DEBUG_SOLO_IN_LOCAL", "true");
        }

        // The names of the files that the backend served under a path ("data/v1/download/", "assetbundles/") since
        // the given point of its request log.
        public static List<string> Downloads(BackendServer backend, int fromRequest, string pathPart)
        {
            List<string> names = new List<string>();
            List<string> log = backend.RequestLog;
            for (int i = fromRequest; i < log.Count; i++)
            {
                if (log[i].StartsWith("GET ", StringComparison.Ordinal) && log[i].IndexOf(pathPart, StringComparison.Ordinal) >= 0)
                {
                    names.Add(log[i].Substring(log[i].LastIndexOf('/') + 1));
                }
            }
            return names;
        }
    }
}
