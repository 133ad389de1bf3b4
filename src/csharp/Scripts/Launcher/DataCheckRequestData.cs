/*
 * Serializable wrapper holding a HashedFileList for a data check request.
 */
using System;

namespace Assets.Scripts.Launcher
{
	[Serializable]
	internal class DataCheckRequestData
	{
		public HashedFileList HashedFiles;
	}
}
