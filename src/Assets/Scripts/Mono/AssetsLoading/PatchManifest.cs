/*
 * Reads a JSON list of hashed files from manifest.json in a given directory and answers whether a
 * bundle name appears in it and which hash it carries. InitializeFromFile must run before
 * IsBundlePatched, which throws otherwise. Shutdown returns the object to the state in which it
 * may be initialized again.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Scripts.Launcher;
using Assets.Scripts.NetworkClasses;
using UnityEngine;

namespace Assets.Scripts.Mono.AssetsLoading
{
    public class PatchManifest
    {
        private const string ManifestFilename = "manifest.json";
        private PatchManifestState _state;
        private HashedFileList _hashedFileList;

        public PatchManifest()
        {
        }

        public void InitializeFromFile(string directory)
        {
            if (_state == PatchManifestState.Ready)
                throw new Exception("Already initialized");

            // A missing manifest is not an error: the list stays null, the state still becomes
            // Ready, and every later lookup reports the bundle as unpatched.
            string manifeestPath = Path.Combine(directory, ManifestFilename);
            if (File.Exists(manifeestPath))
            {
                string fileContent = File.ReadAllText(manifeestPath);

                _hashedFileList = new HashedFileList();
                JsonUtils.Decode(fileContent, ref _hashedFileList.HashedFiles);
            }

            _state = PatchManifestState.Ready;
        }

        public void Shutdown()
        {
            _state = PatchManifestState.Instanciated;
            if (_hashedFileList != null)
            {
                _hashedFileList.HashedFiles.Clear();
            }
        }

        public bool IsBundlePatched(string bundleName)
        {
            if (_state != PatchManifestState.Ready)
                throw new Exception("Please initialize patch manifest first.");

            if (_hashedFileList == null)
                return false;

            return _hashedFileList.HashedFiles.Any(hashedFile => hashedFile.Filename == bundleName);
        }

        public string GetBundleHash(string bundleName)
        {
            if (_hashedFileList == null)
                return null;

            // Matching is an exact, case-sensitive comparison on the file name; the first matching
            // entry supplies the hash, or null comes back if none matches.
            return _hashedFileList.HashedFiles.Where(hashedFile => hashedFile.Filename == bundleName)
                .Select(hashedFile => hashedFile.Hash).FirstOrDefault();
        }
    }
}
