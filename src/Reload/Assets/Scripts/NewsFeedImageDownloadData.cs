/*
 * Wraps one news-feed image download. NewsFeed creates it, attaches completion and failure
 * handlers, then calls StartDownload, which strips the service root from the URL when it is
 * present and requests the rest through NewsFeed.Service. When the request returns, the matching
 * event is raised with the raw response wrapped in NewsFeedDonwloadImageEventArgs. In either case
 * the object then removes itself from NewsFeed's in-progress list.
 */
using System;
using Assets.Scripts.NetworkClasses;

namespace Assets.Scripts
{
	public class NewsFeedDonwloadImageEventArgs : EventArgs
	{
		public object data;

		public NewsFeedDonwloadImageEventArgs(object data)
		{
			this.data = data;
		}
	}

	public class NewsFeedImageDownloadData
	{
		/// <summary>
		/// Milliseconds: 3,600,000 ms is one hour.
		/// </summary>
		private const int DownloadTimeout = 3600000;

		public string _imageURL;

		public event EventHandler<EventArgs> _downloadCompleted;

		public event EventHandler<EventArgs> _downloadFailed;

		public void StartDownload()
		{
			// When no failure handler was attached, a logging handler is added so a failure still
			// leaves a trace.
			if (this._downloadFailed == null)
			{
				this._downloadFailed += DownloadFailedErrorHandler;
			}
			if (_imageURL.Contains(NewsFeed.Service.RootURL))
			{
				// Cuts as many leading characters as the root URL is long, leaving the path
				// relative to the service.
				_imageURL = _imageURL.Substring(NewsFeed.Service.RootURL.ToCharArray().Length);
			}
			NewsFeed.Service.Request(_imageURL, requestCompleteHandler, DownloadTimeout, -1);
		}

		private void DownloadFailedErrorHandler(object sender, EventArgs e)
		{
			UnityEngine.Debug.Log("Download Image from " + _imageURL + " failed");
		}

		private void requestCompleteHandler(OnlineRequest request, object data)
		{
			NewsFeedDonwloadImageEventArgs e = new NewsFeedDonwloadImageEventArgs(data);
			if (request.Success)
			{
				if (this._downloadCompleted != null)
				{
					this._downloadCompleted(this, e);
				}
			}
			else if (this._downloadFailed != null)
			{
				this._downloadFailed(this, e);
			}
			NewsFeed.RemoveFromDownloadingImages(this);
		}
	}
}
