/*
 * Refreshes the text data files in the Datas folder under the temporary cache. On enable it hashes
 * the local data files synchronously and posts the list, including the trailing global entry, to
 * the data check endpoint. It then downloads each listed file in turn, with each completion
 * callback writing the text and requesting the next file. Every failure path reports through
 * NotifyStepFailure and sets Errored on the DownloadList itself, which halts the chain. After a
 * run that downloaded anything, the global data hash is recomputed before the step completes.
 */
using System.IO;
using Assets.Scripts.Launcher;
using Assets.Scripts.Localization;
using Assets.Scripts.NetworkClasses;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts.Launcher
{
	internal class DataLauncher : LauncherStep
	{
		protected override void OnEnable()
		{
			base.OnEnable();
			StepMessage(Strings.Get(StringID.INFO_MSG_DOWNLOADING_GAME_DATA));
			// Computed before LauncherProcess, which creates this folder if it is missing.
			_dataCachePath = Path.Combine(Application.temporaryCachePath, "Datas");
			LauncherProcess();
		}

		protected override void InitDownloadService()
		{
			DownloadService = new CDNOnlineService("front-end", null);
		}

		private void LauncherProcess()
		{
			EnsureOutputDirectoryCreation(_dataCachePath);
			var dataFilenames = Globals.GatherDataFiles();
			DownloadOutdatedAndMissingFiles(dataFilenames);
		}

		private void DownloadOutdatedAndMissingFiles(string[] dataFilenames)
		{
			var hashedFiles = LauncherUtils.HashEachFiles(dataFilenames);
			// The posted list ends with the global entry that HashEachFiles appends after the
			// per-file hashes.
			Service.Request<HashedFileList>("data/v1/check", BestHTTP.HTTPMethods.Post, hashedFiles, OnDataChecked, -1, -1);
		}

		private void OnDataChecked(OnlineRequest request, object data)
		{
			if (!request.Success)
			{
				NotifyStepFailure(Strings.Get(StringID.MESSAGE_LOADING_CONNECTION_STABILITY));
				LauncherUtils.LogError("Fail to update data because: " + (data as NodeOnlineServiceError).message);
				return;
			}
			var fileList = new FileToPatchList();
			Serializer.TryDeserialize(data as fsData, ref fileList);
			DownloadList = new DownloadList();

			DownloadList.Initialize(fileList.TotalFileCount, fileList.FileToUpdate);
			LauncherUtils.Log("Need to update " + fileList.FileToUpdate.Count + " file(s)");
			DownloadNextFileIfNeeded();
		}

		private void DownloadNextFileIfNeeded()
		{
			if (DownloadList.Errored)
			{
				return;
			}
			if (DownloadList.AllFileDownloaded())
			{
				// Globals.DATA_HASH is recomputed from the new contents only when files changed.
				// An up-to-date set keeps the value set while hashing for the check.
				if (DownloadList.FileToDownloadCount > 0)
				{
					LauncherUtils.RecalculateGlobalHash();
				}
				LauncherUtils.Log("Client datas are up-to-date !");
				NotifyStepComplete();
			}
			else
			{
				StartNextDownload();
			}
		}

		private void StartNextDownload()
		{
			var filename = DownloadList.GetNext();
			if (filename != null)
			{
				DownloadService.Request("/data/v1/download/" + filename, OnFileDownloaded, -1, -1);
			}
			else
			{
				LauncherUtils.LogError("Filename is null, we shouldn't have started a next download !");
				NotifyStepFailure(Strings.Get(StringID.MESSAGE_WARNING_INVALID_FILE_NAME));
				// Set after reporting the failure so that DownloadNextFileIfNeeded will not
				// continue.
				DownloadList.Errored = true;
			}
		}

		private void OnFileDownloaded(OnlineRequest request, object data)
		{
			var filename = DownloadList.GetCurrent();

			if (!request.Success)
			{
				LauncherUtils.LogError("Failed to download " + filename);
				NotifyStepFailure(Strings.Get(StringID.MESSAGE_LOADING_CONNECTION_STABILITY));
				// Without this flag the chain would have no signal to stop, because this class
				// does not override NotifyStepFailure.
				DownloadList.Errored = true;
			}
			else
			{
				DownloadList.EndCurrent();
				var progressBarInfo = string.Format("{0}/{1}", DownloadList.ProgressBarDownloadedFiles, DownloadList.ProgressBarFileToDownloadCount);
				ProgressBarUpdated(progressBarInfo,
					(float)DownloadList.ProgressBarDownloadedFiles / (float)DownloadList.ProgressBarFileToDownloadCount);
				var dataString = data as string;
				StoreInCache(filename, dataString);
				DownloadNextFileIfNeeded();
			}
		}

		private void StoreInCache(string filename, string data)
		{
			var path = Path.Combine(_dataCachePath, filename);
			try
			{
				// Filenames may contain subfolders, so the parent directory is created before
				// writing.
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllText(path, data);
			}
			catch (System.Exception e)
			{
				LauncherUtils.LogError("Failed to store " + filename + " cause: " + e.Message);
				NotifyStepFailure(Strings.Get(StringID.MESSAGE_WARNING_DESC_NOT_ENOUGH_SPACE));
				DownloadList.Errored = true;
			}
		}

		private string _dataCachePath;
	}
}
