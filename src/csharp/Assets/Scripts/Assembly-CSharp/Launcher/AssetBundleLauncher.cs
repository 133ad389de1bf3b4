/*
 * Brings the local asset bundle folder in line with the server for this build version, platform
 * and quality setting. On enable it hashes every file under the patch directory across frames and
 * posts those hashes to the bundle-check endpoint. It then deletes the files the server names and
 * downloads the listed bundles one at a time, with each completion callback starting the next.
 * When the list is finished, an integrity check decides between step completion and failure. The
 * shared DownloadList's Errored flag, set by the NotifyStepFailure override, is what stops the
 * download chain, and each outcome sends a tracking event.
 */
using Assets.Scripts.Launcher;
using Assets.Scripts.Localization;
using Assets.Scripts.Mono.AssetsLoading;
using Assets.Scripts.NetworkClasses;
using FullSerializer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Assets.Scripts.Launcher
{
	internal class AssetBundleLauncher : LauncherStep
	{
		/// <summary>
		/// Recomputed on every access, so a quality fallback applied in OnBundleChecked changes the
		/// URL of every later download.
		/// </summary>
		private string BaseBundleUrl
		{
			get
			{
				return string.Concat(new string[]
				{
					"assetbundles/",
					this._currentVersion,
					"/",
					this._currentPlatform,
					"/",
					this._currentQualitySetting,
					"/"
				});
			}
		}

		private string BaseFallbackBundleUrl
		{
			get
			{
				return string.Concat(new string[]
				{
					"assetbundles/",
					this._currentVersion,
					"/",
					this._currentPlatform,
					"/"
				});
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			// Set before any request is made, so responses arrive in a form StoreInCache can take
			// as a byte array.
			DownloadService.GetBinaryResponse = true;
			StepMessage(Strings.Get(StringID.INFO_MSG_UPGRADE_GAME_DATA));
			this._assetBundlePath = AssetLoadingUtilities.GetPatchDirectory();
			this._currentVersion = BuildInfo.VERSION;
			this._currentPlatform = AssetLoadingUtilities.GetPlatformName();
			this.LauncherProcess();
		}

		protected override void InitDownloadService()
		{
			this.DownloadService = new CDNOnlineService("public-storage", null);
		}

		private void LauncherProcess()
		{
			LauncherUtils.Log("Starting process");
			// A fresh id for each attempt. It is replaced by the server's patch name once the
			// bundle check succeeds.
			this._downloadId = Guid.NewGuid().ToString();
			// Static, so the attempt count survives new instances of this step and is reported in
			// every tracking event.
			AssetBundleLauncher._tryNb++;
			this._startTime = DateTime.Now;
			// Read again on each attempt, because it is sent in the request and forms part of the
			// download URL.
			this._currentQualitySetting = QualityUtils.GetQualitySetting();
			base.EnsureOutputDirectoryCreation(this._assetBundlePath);
			string[] assetBundleFilenames = this.GatherAssetBundles();
			base.StartCoroutine(this.DownloadOutdatedAndMissingFiles(assetBundleFilenames));
		}

		private string[] GatherAssetBundles()
		{
			// A recursive listing with full paths; the hashes sent to the server carry only each
			// file's bare name.
			return Directory.GetFiles(this._assetBundlePath, "*", SearchOption.AllDirectories);
		}

		protected override void NotifyStepFailure(string errorMessage)
		{
			base.NotifyStepFailure(errorMessage);
			// DownloadList is still null if the failure happens before the bundle check answers.
			// Setting Errored makes DownloadNextFileIfNeeded stop the chain.
			if (base.DownloadList != null)
			{
				base.DownloadList.Errored = true;
			}
		}

		protected override void NotifyStepComplete()
		{
			base.NotifyStepComplete();
			this.SendSuccessfullDownloadTrackingEvent();
		}

		private IEnumerator DownloadOutdatedAndMissingFiles(string[] assetBundleFilenames)
		{
			// Waits until every file is hashed, spread over frames, so ClientHashes is complete
			// before the request is built.
			yield return base.StartCoroutine(this.AsynchronousHashing(assetBundleFilenames));
			BundleCheckRequestData requestData = new BundleCheckRequestData
			{
				HashedFiles = base.ClientHashes.HashedFiles,
				Version = this._currentVersion,
				Platform = this._currentPlatform,
				QualitySetting = this._currentQualitySetting
			};
			base.Service.Request<BundleCheckRequestData>("data/v1/bundle-check", BestHTTP.HTTPMethods.Post, requestData, new OnlineCallback(this.OnBundleChecked), AssetBundleLauncher.BundleCheckTimeout, 0);
			yield break;
		}

		private void OnBundleChecked(OnlineRequest request, object data)
		{
			if (!request.Success)
			{
				this.HandleDownloadError(data);
				return;
			}
			FileToPatchList fileToPatchList = new FileToPatchList();
			base.Serializer.TryDeserialize<FileToPatchList>((fsData)data, ref fileToPatchList);
			if (fileToPatchList.FileToDelete.Count > 0)
			{
				this.RemoveOutdatedFiles(fileToPatchList.FileToDelete);
			}
			// From here on, tracking events use the server's patch name as the download id.
			this._downloadId = fileToPatchList.PatchName;
			// The server reports no bundles for this quality, so the URL property reads High from
			// now on.
			if (fileToPatchList.UseFallbackUrl)
			{
				Debug.LogWarning("Falling back to High quality, there is no bundle in " + this._currentQualitySetting);
				this._currentQualitySetting = "High";
			}
			base.DownloadList = new DownloadList();
			// Example: a TotalFileCount of 10 with 3 names to update counts 7 files as already
			// present, so progress starts at 7 of 10.
			base.DownloadList.Initialize(fileToPatchList.TotalFileCount, fileToPatchList.FileToUpdate);
			LauncherUtils.Log("Need to update " + fileToPatchList.FileToUpdate.Count + " bundles(s)");
			// With an empty update list, this goes straight to the integrity check.
			this.DownloadNextFileIfNeeded();
		}

		private void HandleDownloadError(object data)
		{
			NodeOnlineServiceError nodeOnlineServiceError = data as NodeOnlineServiceError;
			if (nodeOnlineServiceError == null)
			{
				// Failure data is expected to be a service error; anything else throws here.
				throw new Exception("This should not happen...");
			}
			ContentDownloadError contentDownloadError;
			string errorMessage;
			if (nodeOnlineServiceError.code == NOSEC.MAINTENANCE)
			{
				errorMessage = Strings.Get(StringID.MESSAGE_DESC_MAINTENANCE);
				contentDownloadError = ContentDownloadError.GameServerInMaintenance;
			}
			else if (nodeOnlineServiceError.code == NOSEC.GAME_VERSION_MISMATCH)
			{
				fsData fsData;
				nodeOnlineServiceError.data.TryGetValue("serverVersion", out fsData);
				string str = (fsData == null) ? "unknown" : fsData.AsString;
				Debug.LogError("Game version mismatch:\n  - Client: " + BuildInfo.VERSION + "\n  - Server: " + str);
				errorMessage = Strings.Get(StringID.MESSAGE_WARNING_DESC_FORCED_UPDATE);
				contentDownloadError = ContentDownloadError.ClientOutOfDate;
			}
			else
			{
				errorMessage = Strings.Get(StringID.ERROR_MSG_GAME_DATA_DOWNLOAD);
				contentDownloadError = ContentDownloadError.BundleCheckOnlineError;
			}
			// Uses the before-start event, which reads no DownloadList, because none exists yet at
			// this point.
			this.SendFailedBeforeDownloadTrackingEvent(contentDownloadError);
			this.NotifyStepFailure(errorMessage);
			LauncherUtils.LogError("Update failure: " + nodeOnlineServiceError.message);
		}

		private void DownloadNextFileIfNeeded()
		{
			// A failure has already been reported, so no further request is started.
			if (base.DownloadList.Errored)
			{
				return;
			}
			if (base.DownloadList.AllFileDownloaded())
			{
				LauncherUtils.Log("Client asset bundles updated successfully !");
				this.CheckIntegrityAndContinue();
			}
			else
			{
				this.StartNextDownload();
			}
		}

		private void RemoveOutdatedFiles(List<string> fileToDelete)
		{
			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();
			foreach (string str in fileToDelete)
			{
				LauncherUtils.Log("Removing outdated: " + str);
				// A file that cannot be deleted is logged and skipped; the rest of the patch goes
				// on.
				try
				{
					string path = Path.Combine(this._assetBundlePath, str);
					File.Delete(path);
				}
				catch (IOException ex)
				{
					LauncherUtils.LogError("Fail to remove " + str + " cause: " + ex.Message);
				}
			}
			stopwatch.Stop();
			LauncherUtils.Log(string.Concat(new object[]
			{
				"Removed ",
				fileToDelete.Count,
				" files in ",
				stopwatch.ElapsedMilliseconds,
				" ms"
			}));
		}

		private void CheckIntegrityAndContinue()
		{
			LauncherUtils.Log("Starting integrity check...");
			IntegrityChecker integrityChecker = new IntegrityChecker();
			integrityChecker.Init();
			// Only after approval is the step completed, which also sends the success event.
			if (integrityChecker.Approve())
			{
				LauncherUtils.Log("Patch integrity verified !");
				this.NotifyStepComplete();
			}
			else
			{
				LauncherUtils.LogError("Patch integrity cannot be ensured. Please contact online team.");
				this.SendFailedDownloadTrackingEvent(ContentDownloadError.PatchCorrupted);
				this.NotifyStepFailure(Strings.Get(StringID.MESSAGE_WARNING_GAME_DATA_INTEGRITY));
			}
		}

		private void StartNextDownload()
		{
			string next = base.DownloadList.GetNext();
			if (next != null)
			{
				base.DownloadService.Request(this.BaseBundleUrl + next, new OnlineCallback(this.OnFileDownloaded), AssetBundleLauncher.DownloadTimeout, -1);
			}
			else
			{
				LauncherUtils.LogError("Filename is null, we shouldn't have started a next download !");
				this.SendFailedDownloadTrackingEvent(ContentDownloadError.InvalidFilename);
				this.NotifyStepFailure(Strings.Get(StringID.MESSAGE_WARNING_INVALID_FILE_NAME));
			}
		}

		private void OnFileDownloaded(OnlineRequest request, object data)
		{
			// Read before the success check so that the failure log names the file that was being
			// fetched.
			string current = base.DownloadList.GetCurrent();
			if (!request.Success)
			{
				LauncherUtils.LogError("Failed to download " + current);
				this.SendFailedDownloadTrackingEvent(ContentDownloadError.FileDownloadFailed);
				this.NotifyStepFailure(Strings.Get(StringID.MESSAGE_LOADING_CONNECTION_STABILITY));
				return;
			}
			// The file is marked complete before it is written. If the write fails, Errored is
			// what halts the chain.
			base.DownloadList.EndCurrent();
			string progressBarInfo = string.Format("{0}/{1}", base.DownloadList.ProgressBarDownloadedFiles.ToString(), base.DownloadList.ProgressBarFileToDownloadCount.ToString());
			// Progress is based on the list index. Example: 7 files already present plus index 0
			// shows 7/10 after the first of three downloads.
			base.ProgressBarUpdated(progressBarInfo, (float)base.DownloadList.ProgressBarDownloadedFiles / (float)base.DownloadList.ProgressBarFileToDownloadCount);
			this.StoreInCache(current, data as byte[]);
			// Must follow the store, so that a failed write has set Errored before the next step
			// checks it.
			this.DownloadNextFileIfNeeded();
		}

		private void StoreInCache(string filename, byte[] data)
		{
			string path = Path.Combine(this._assetBundlePath, filename);
			try
			{
				File.WriteAllBytes(path, data);
			}
			catch (Exception ex)
			{
				LauncherUtils.LogError("Failed to store " + filename + " cause: " + ex.Message);
				this.SendFailedDownloadTrackingEvent(ContentDownloadError.NotEnoughSpaceLeftOnDevice);
				this.NotifyStepFailure(Strings.Get(StringID.MESSAGE_WARNING_DESC_NOT_ENOUGH_SPACE));
			}
		}

		private void SendSuccessfullDownloadTrackingEvent()
		{
			// Nothing was downloaded, so no success event is sent.
			if (base.DownloadList.FileToDownloadCount == 0)
			{
				return;
			}
			// Time since LauncherProcess started this attempt, truncated to whole seconds.
			int durationInSec = (int)(DateTime.Now - this._startTime).TotalSeconds;
			int filesToDownloadCount = base.DownloadList.FileToDownloadCount;
			int downloadedCount = base.DownloadList.DownloadedFileCount;
			string outcome = ContentDownloadOutcome.full.ToString();
			CompletedContentDownloadData data = new CompletedContentDownloadData(this._downloadId, outcome, AssetBundleLauncher._tryNb, durationInSec, filesToDownloadCount, downloadedCount);
			Globals.TrackingEventGenerator.SendContentDownloadData(data);
		}

		private void SendFailedDownloadTrackingEvent(ContentDownloadError error)
		{
			int durationInSec = (int)(DateTime.Now - this._startTime).TotalSeconds;
			int filesToDownloadCount = base.DownloadList.FileToDownloadCount;
			int downloadedCount = base.DownloadList.DownloadedFileCount;
			string outcome = ContentDownloadOutcome.partial.ToString();
			FailedContentDownloadData data = new FailedContentDownloadData(this._downloadId, outcome, AssetBundleLauncher._tryNb, durationInSec, filesToDownloadCount, downloadedCount, error.ToString());
			Globals.TrackingEventGenerator.SendContentDownloadData(data);
		}

		private void SendFailedBeforeDownloadTrackingEvent(ContentDownloadError error)
		{
			int durationInSec = (int)(DateTime.Now - this._startTime).TotalSeconds;
			string outcome = ContentDownloadOutcome.startfailure.ToString();
			FailedBeforeStartContentDownloadData data = new FailedBeforeStartContentDownloadData(outcome, AssetBundleLauncher._tryNb, durationInSec, error.ToString());
			Globals.TrackingEventGenerator.SendContentDownloadData(data);
		}

		private const int DownloadTimeout = 3600000;

		private const int BundleCheckTimeout = 15000;

		private static int _tryNb;

		private string _downloadId;

		private DateTime _startTime;

		private string _assetBundlePath;

		private string _currentVersion;

		private string _currentPlatform;

		private string _currentQualitySetting;
	}
}
