/*
 * Tracks a sequential download queue. Initialize builds pending entries, each GetNext advances one
 * index and marks that entry as downloading, and EndCurrent marks it complete. AllFileDownloaded
 * ends the loop once every entry is complete or the list has errored. The progress counters also
 * include files the server reported as already present.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Launcher
{
	internal class DownloadList
	{
		public bool Errored { get; set; }

		public int ProgressBarFileToDownloadCount { get { return _totalFileToUpdate; } }

		public int ProgressBarDownloadedFiles { get { return _alreadyDownloadedCount + _index; } }

		public int FileToDownloadCount { get { return _downloadList.Count; } }

		/// <summary>
		/// The index starts at -1 before the first GetNext, hence the clamp to zero.
		/// </summary>
		public int DownloadedFileCount { get { return Math.Max(_index, 0); } }

		public void Initialize(int totalFileCount, List<string> fileToUpdate)
		{
			_alreadyDownloadedCount = totalFileCount - fileToUpdate.Count;
			_totalFileToUpdate = totalFileCount;
			Initialize(fileToUpdate);
		}

		private void Initialize(List<string> filenameList)
		{
			Errored = false;
			_downloadList = new List<Download>();
			foreach (var filename in filenameList)
			{
				_downloadList.Add(new Download
				{
					Filename = filename,
					Status = DownloadStatus.Pending
				});
			}
			_index = -1;
		}

		public string GetNext()
		{
			_index++;
			if (_index < _downloadList.Count)
			{
				_currentDownload = _downloadList[_index];
				_currentDownload.Status = DownloadStatus.Downloading;
				return _currentDownload.Filename;
			}
			// Past the end, the index still advances and null is returned.
			return null;
		}

		public string GetCurrent()
		{
			// Requires an earlier GetNext that returned a name; before that there is no current
			// entry.
			return _currentDownload.Filename;
		}

		public void EndCurrent()
		{
			_currentDownload.Status = DownloadStatus.Complete;
		}

		public bool AllFileDownloaded()
		{
			// Errored counts as finished, so the launchers check Errored first to tell the two
			// cases apart.
			if (Errored) return true;
			return _downloadList.All(download => download.Status == DownloadStatus.Complete);
		}

		private int _totalFileToUpdate;

		private List<Download> _downloadList;
		private int _index;
		private Download _currentDownload;
		private int _alreadyDownloadedCount;
	}

	internal class Download
	{
		public string Filename;
		public DownloadStatus Status;
	}
}
