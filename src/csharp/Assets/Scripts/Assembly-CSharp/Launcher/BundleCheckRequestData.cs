/*
 * Body posted to the bundle-check endpoint: client file hashes plus version, platform and quality.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Launcher
{
	[Serializable]
	internal class BundleCheckRequestData
	{
		public List<HashedFile> HashedFiles;

		public string Version;

		public string Platform;

		public string QualitySetting;
	}
}
