/*
 * Hashing and logging helpers shared by the launcher steps.
 */
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.NetworkClasses;
using UnityEngine;

namespace Assets.Scripts.Launcher
{
	public class LauncherUtils
	{
		/// <summary>
		/// Yields null after reading each file so a coroutine caller can pause, then yields that
		/// file's HashedFile. It ends with a "global" entry whose hash digests the decimal sum of
		/// the per-file hash sums, which is also stored in Globals.DATA_HASH. Example: two files
		/// yield null, A, null, B, global.
		/// </summary>
		public static IEnumerator<HashedFile> HashEachFilesAsync(string[] paths)
		{
			var totalSum = 0;
			foreach (var path in paths)
			{
				var content = File.ReadAllBytes(path);
				yield return null;
				var hashedFile = new HashedFile
				{
					Filename = Path.GetFileName(path) ?? "NullFilename",
					Hash = Security.digestBytes(content)
				};
				totalSum += Security.getHashSum(hashedFile.Hash);
				yield return hashedFile;
			}
			var globalDataHash = Security.digestString(totalSum.ToString());
			Globals.DATA_HASH = globalDataHash;
			yield return new HashedFile
			{
				Filename = "global",
				Hash = globalDataHash
			};
		}

		/// <summary>
		/// Drains the iterator in a single call, dropping the null pause markers.
		/// </summary>
		public static HashedFileList HashEachFiles(string[] assetBundleFilenames)
		{
			var hashedFiles = new HashedFileList();
			var asynchronousHasher = HashEachFilesAsync(assetBundleFilenames);
			while (asynchronousHasher.MoveNext())
			{
				var hashedFile = asynchronousHasher.Current;
				if (hashedFile != null)
				{
					hashedFiles.HashedFiles.Add(hashedFile);
				}
			}
			return hashedFiles;
		}

		public static void Log(string message)
		{
			Debug.Log("[Launcher] " + message);
		}

		public static void LogError(string message)
		{
			Debug.LogError("[Launcher] " + message);
		}

		public static void RecalculateGlobalHash()
		{
			var assetBundleFilenames = Globals.GatherDataFiles();
			// Called only for its side effect on Globals.DATA_HASH; the returned list is
			// discarded.
			HashEachFiles(assetBundleFilenames);
		}
	}
}
