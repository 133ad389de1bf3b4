// Backend stand-in: server directory metadata, the game-data patch (data/v1/check, data/v1/download) and the
// asset-bundle patch (data/v1/bundle-check, assetbundles/<version>/<platform>/<quality>/<file>), and plain
// files of the public storage (news.txt, images).
// Files are compared by the hash the client computes (Security.digestBytes: lowercase hex SHA-1 of the file
// bytes; FileHasher can be replaced), the client's "global" entry is skipped.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Backend
{
    public partial class BackendServer
    {
        private static readonly string[] ServiceKeys = new string[]
        {
            "front-end", "ubiservices", "uplayconnect", "public-storage", "internal-storage", "server-directory",
            "dynamic-store", "houston-store", "betamanager"
        };

        // The regions the server directory serves (ServerRegion's); another gets INVALID_REGION.
        private static readonly string[] Regions = new string[] { "EMEA", "NCSA", "APAC" };

        private Func<byte[], string> _fileHasher = DefaultFileHasher;

        // How a file is hashed for the patch checks; the client uses Security.digestBytes.
        public Func<byte[], string> FileHasher
        {
            get { return _fileHasher; }
            set { _fileHasher = value == null ? DefaultFileHasher : value; }
        }

        // The public-storage folder for news.txt and news images (optional).
        public string PublicFolder { get; set; }

        // When set, the metadata answer refuses any other client version (UNKNOWN_VERSION).
        public string RequiredVersion { get; set; }

        // When set, the bundle check answers MAINTENANCE.
        public bool BundleCheckInMaintenance { get; set; }

        // When set, the bundle check refuses any other client version: GAME_VERSION_MISMATCH with this version as
        // the server's.
        public string BundleVersion { get; set; }

        private const long MaintenanceErrorCode = 33554609;

        public static string DefaultFileHasher(byte[] data)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                byte[] hash = sha1.ComputeHash(data);
                StringBuilder text = new StringBuilder();
                for (int i = 0; i < hash.Length; i++)
                {
                    text.Append(hash[i].ToString("x2", CultureInfo.InvariantCulture));
                }
                return text.ToString();
            }
        }

        // The files of the data folder the client gets (*.json, by path relative to the data folder; the engine's
        // Resources and the asset bundles are not game data).
        public Dictionary<string, string> DataFiles()
        {
            Dictionary<string, string> files = new Dictionary<string, string>(StringComparer.Ordinal);
            if (!string.IsNullOrEmpty(_dataFolder) && Directory.Exists(_dataFolder))
            {
                foreach (string file in Directory.GetFiles(_dataFolder, "*.json", SearchOption.AllDirectories))
                {
                    string name = Path.GetRelativePath(_dataFolder, file).Replace('\\', '/');
                    if (!name.StartsWith("Resources/", StringComparison.Ordinal) && !name.StartsWith("AssetBundles/", StringComparison.Ordinal))
                    {
                        files[name] = file;
                    }
                }
            }
            return files;
        }

        // The hash the client's LauncherUtils computes over the data files: digest of the sum of the hash bytes.
        public string DataHash
        {
            get
            {
                int total = 0;
                foreach (KeyValuePair<string, string> file in DataFiles())
                {
                    string hash = FileHasher(File.ReadAllBytes(file.Value));
                    for (int i = 0; i + 1 < hash.Length; i += 2)
                    {
                        int value;
                        if (int.TryParse(hash.Substring(i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                        {
                            total += value;
                        }
                    }
                }
                return FileHasher(Encoding.UTF8.GetBytes(total.ToString(CultureInfo.InvariantCulture)));
            }
        }

        private BackendAnswer Metadata(BackendRequest request)
        {
            string version = Str(request.Json, "version");
            string region = Str(request.Json, "region");
            if (!string.IsNullOrEmpty(RequiredVersion) && version != RequiredVersion)
            {
                return Error(ErrorCodes.UNKNOWN_VERSION, "Unknown version " + version);
            }
            if (!string.IsNullOrEmpty(region) && Array.IndexOf(Regions, region) < 0)
            {
                return Error(ErrorCodes.INVALID_REGION, "Unknown region " + region);
            }
            JObject data = new JObject();
            data["name"] = FarmName;
            data["environment"] = Environment;
            data["region"] = string.IsNullOrEmpty(region) ? "EMEA" : region;
            JArray services = new JArray();
            foreach (string key in ServiceKeys)
            {
                JObject service = new JObject();
                service["key"] = key;
                service["url"] = BaseUrl;
                service["load"] = 100;
                service["priority"] = 0;
                services.Add(service);
            }
            data["services"] = services;
            return Success(data);
        }

        private static Dictionary<string, string> ClientHashes(JToken body)
        {
            Dictionary<string, string> hashes = new Dictionary<string, string>(StringComparer.Ordinal);
            JToken list = body == null || body.Type != JTokenType.Object ? null : body["HashedFiles"];
            if (list != null && list.Type == JTokenType.Array)
            {
                foreach (JToken entry in list)
                {
                    string name = Str(entry, "Filename");
                    if (name != null && name != "global")
                    {
                        hashes[name] = Str(entry, "Hash");
                    }
                }
            }
            return hashes;
        }

        private JObject PatchList(Dictionary<string, string> serverFiles, Dictionary<string, string> clientHashes, bool useFallback, string patchName)
        {
            JArray toUpdate = new JArray();
            JArray toDelete = new JArray();
            foreach (KeyValuePair<string, string> file in serverFiles)
            {
                string clientHash;
                // the client names its files without their folder
                if (!clientHashes.TryGetValue(Path.GetFileName(file.Key), out clientHash) || clientHash != FileHasher(File.ReadAllBytes(file.Value)))
                {
                    toUpdate.Add(file.Key);
                }
            }
            foreach (string name in clientHashes.Keys)
            {
                if (!serverFiles.ContainsKey(name))
                {
                    toDelete.Add(name);
                }
            }
            JObject result = new JObject();
            result["UseFallbackUrl"] = useFallback;
            result["TotalFileCount"] = serverFiles.Count;
            result["FileToUpdate"] = toUpdate;
            result["FileToDelete"] = toDelete;
            result["PatchName"] = patchName;
            return result;
        }

        private BackendAnswer DataCheck(BackendRequest request)
        {
            Dictionary<string, string> clientHashes = ClientHashes(request.Json);
            Dictionary<string, string> serverFiles = DataFiles();
            JObject list = PatchList(serverFiles, clientHashes, false, "data-" + DataHash);
            // data files the client has and the server does not are its own: not deleted
            list["FileToDelete"] = new JArray();
            return Success(list);
        }

        private BackendAnswer DataDownload(string name)
        {
            string file;
            if (name.IndexOf("..", StringComparison.Ordinal) >= 0 || !DataFiles().TryGetValue(name, out file))
            {
                return BackendAnswer.Raw(404, "text/plain", "No data file " + name);
            }
            return BackendAnswer.Bytes(200, "application/json", File.ReadAllBytes(file));
        }

        // The bundle folder for a version, platform and quality: <bundles>/<version>/<platform>/<quality>,
        // else <bundles>/<platform>/<quality>, else <bundles>/<platform>; null when there is none.
        public string BundleDirectory(string version, string platform, string quality)
        {
            if (string.IsNullOrEmpty(_bundleFolder) || !Directory.Exists(_bundleFolder) || string.IsNullOrEmpty(platform))
            {
                return null;
            }
            List<string> candidates = new List<string>();
            if (!string.IsNullOrEmpty(version) && !string.IsNullOrEmpty(quality))
            {
                candidates.Add(Path.Combine(_bundleFolder, version, platform, quality));
            }
            if (!string.IsNullOrEmpty(quality))
            {
                candidates.Add(Path.Combine(_bundleFolder, platform, quality));
            }
            if (!string.IsNullOrEmpty(version))
            {
                candidates.Add(Path.Combine(_bundleFolder, version, platform));
            }
            candidates.Add(Path.Combine(_bundleFolder, platform));
            foreach (string candidate in candidates)
            {
                if (Directory.Exists(candidate) && Directory.GetFiles(candidate).Length > 0)
                {
                    return candidate;
                }
            }
            return null;
        }

        private static Dictionary<string, string> FilesOf(string directory)
        {
            Dictionary<string, string> files = new Dictionary<string, string>(StringComparer.Ordinal);
            if (directory != null)
            {
                foreach (string file in Directory.GetFiles(directory))
                {
                    files[Path.GetFileName(file)] = file;
                }
            }
            return files;
        }

        private BackendAnswer BundleCheck(BackendRequest request)
        {
            JToken body = request.Json;
            string version = Str(body, "Version");
            string platform = Str(body, "Platform");
            string quality = Str(body, "QualitySetting");
            if (BundleCheckInMaintenance)
            {
                return Error(MaintenanceErrorCode, "The game is in maintenance.");
            }
            if (!string.IsNullOrEmpty(BundleVersion) && version != BundleVersion)
            {
                JObject errorData = new JObject();
                errorData["serverVersion"] = BundleVersion;
                return Error(ErrorCodes.GAME_VERSION_MISMATCH, "The game version changed.", errorData);
            }
            string directory = BundleDirectory(version, platform, quality);
            bool fallback = false;
            if (directory == null && quality != "High")
            {
                directory = BundleDirectory(version, platform, "High");
                fallback = directory != null;
            }
            Dictionary<string, string> clientHashes = ClientHashes(body);
            Dictionary<string, string> serverFiles = FilesOf(directory);
            return Success(PatchList(serverFiles, clientHashes, fallback, NewId()));
        }

        // assetbundles/<version>/<platform>/<quality>/<file> or assetbundles/<version>/<platform>/<file>
        private BackendAnswer BundleDownload(string[] parts)
        {
            string name = parts[parts.Length - 1];
            string version = parts.Length > 1 ? parts[1] : null;
            string platform = parts.Length > 2 ? parts[2] : null;
            string quality = parts.Length > 4 ? parts[3] : "High";
            string directory = BundleDirectory(version, platform, quality);
            string file;
            if (name.IndexOf("..", StringComparison.Ordinal) >= 0 || !FilesOf(directory).TryGetValue(name, out file))
            {
                return BackendAnswer.Raw(404, "text/plain", "No bundle " + name);
            }
            return BackendAnswer.Bytes(200, "application/octet-stream", File.ReadAllBytes(file));
        }

        // Plain files of the public storage; news.txt (a default text) and news.png (a blank 1x1 image, the in-game news
        // banner) when the folder has none.
        private BackendAnswer PublicFile(string path)
        {
            if (path.IndexOf("..", StringComparison.Ordinal) >= 0)
            {
                return null;
            }
            if (!string.IsNullOrEmpty(PublicFolder))
            {
                string file = Path.Combine(PublicFolder, path.Replace('/', Path.DirectorySeparatorChar));
                if (File.Exists(file))
                {
                    string contentType = path.EndsWith(".txt", StringComparison.OrdinalIgnoreCase) ? "text/plain" : (path.EndsWith(".json", StringComparison.OrdinalIgnoreCase) ? "application/json" : "application/octet-stream");
                    return BackendAnswer.Bytes(200, contentType, File.ReadAllBytes(file));
                }
            }
            if (path == "news.txt")
            {
                return BackendAnswer.Raw(200, "text/plain", NewsText);
            }
            if (path == "news.png")
            {
                return BackendAnswer.Bytes(200, "image/png", Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII="));
            }
            return null;
        }
    }
}
