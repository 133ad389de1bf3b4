/*
 * Base for launcher steps that own a node online service, a CDN download service, a serializer,
 * the client hash list and a download list. OnEnable builds the shared objects before calling
 * InitDownloadService, so subclasses must call base.OnEnable before using any of them. OnDisable
 * releases both services.
 */
using Assets.Scripts.Mono;
using Assets.Scripts.NetworkClasses;
using FullSerializer;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Assets.Scripts.Launcher
{
	internal abstract class LauncherStep : GameFlowStep
	{
		protected abstract void InitDownloadService();

		protected virtual void OnEnable()
		{
			Service = OnlineServiceLocator.CreateOnlineService((List<ServiceInstance>)null, null);
			Serializer = new fsSerializer();
			ClientHashes = new HashedFileList();
			InitDownloadService();
		}

		private void OnDisable()
		{
			OnlineServiceLocator.DeleteOnlineService(Service);
			DownloadService.Dispose();
		}

		public override void OnFailure()
		{
			DownloadList = null;
		}

		protected void EnsureOutputDirectoryCreation(string cacheDirectoryPath)
		{
			if (Directory.Exists(cacheDirectoryPath))
			{
				return;
			}
			LauncherUtils.Log("Cache directory doesn't exist. Need to create it.");
			Directory.CreateDirectory(cacheDirectoryPath);
		}

		/// <summary>
		/// Clears earlier hashes, then yields one frame per iterator step. Example: 3 files take 7
		/// frames, ending with the global entry.
		/// </summary>
		protected IEnumerator AsynchronousHashing(string[] assetBundleFilenames)
		{
			ClientHashes.HashedFiles.Clear();
			var asynchronousHasher = LauncherUtils.HashEachFilesAsync(assetBundleFilenames);
			while (asynchronousHasher.MoveNext())
			{
				var hashedFile = asynchronousHasher.Current;
				if (hashedFile != null)
				{
					ClientHashes.HashedFiles.Add(hashedFile);
				}
				yield return null;
			}
		}

		protected NodeOnlineService Service;
		protected CDNOnlineService DownloadService;
		protected fsSerializer Serializer;
		protected HashedFileList ClientHashes;
		protected DownloadList DownloadList;
	}
}
