/*
 * Server answer to a data or bundle check: files to fetch or delete, total count, patch name and a
 * quality-fallback flag.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Launcher
{
	[Serializable]
	internal class FileToPatchList
	{
		public bool UseFallbackUrl;

		public int TotalFileCount;

		public List<string> FileToUpdate = new List<string>();

		public List<string> FileToDelete = new List<string>();

		public string PatchName;
	}
}
