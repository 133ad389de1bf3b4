/*
 * Serializable pairs of file name and hash, sent in check requests, with a helper that logs each
 * pair through the launcher log.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Launcher
{
	[Serializable]
	public class HashedFileList
	{
		public List<HashedFile> HashedFiles;

		public HashedFileList()
		{
			HashedFiles = new List<HashedFile>();
		}

		public void LogContent()
		{
			foreach (var hashedFile in HashedFiles)
			{
				LauncherUtils.Log(hashedFile.Filename + ": " + hashedFile.Hash);
			}
		}
	}

	[Serializable]
	public class HashedFile
	{
		public string Filename;
		public string Hash;
	}
}
