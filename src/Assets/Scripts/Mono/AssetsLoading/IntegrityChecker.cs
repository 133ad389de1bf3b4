/*
 * Checks downloaded patch files against a manifest. Init resolves the patch directory and loads
 * the manifest from it. Approve then hashes each top-level file and compares the digest with the
 * manifest's entry for that file name, failing on the first mismatch. Init must run before
 * Approve.
 */
using System;
using System.IO;
using Assets.Scripts.NetworkClasses;
using UnityEngine;

namespace Assets.Scripts.Mono.AssetsLoading
{
    public class IntegrityChecker
    {
        private string _patchDirectory;
        private PatchManifest _manifest;

        public IntegrityChecker()
        {
        }

        public void Init()
        {
            _patchDirectory = AssetLoadingUtilities.GetPatchDirectory();
            _manifest = new PatchManifest();
            _manifest.InitializeFromFile(_patchDirectory);
        }

        public bool Approve()
        {
            string[] allFiles = Directory.GetFiles(_patchDirectory);

            foreach (string filename in allFiles)
            {
                // Any file whose path ends in manifest.json is skipped, and so is a file named
                // exactly global.
                if (filename.EndsWith("manifest.json") || Path.GetFileName(filename) == "global")
                    continue;

                byte[] bundleData = File.ReadAllBytes(filename);
                string fileHash = Security.digestBytes(bundleData);

                string truncatedFileName = Path.GetFileName(filename);
                string manifestSha1 = _manifest.GetBundleHash(truncatedFileName);

                if (manifestSha1 != fileHash)
                {
                    Debug.LogError("Integrity check failure: The " + truncatedFileName +
                                   " hash doesn't match the hash in manifest.");
                    return false;
                }
            }

            // An empty directory also approves.
            return true;
        }
    }
}
