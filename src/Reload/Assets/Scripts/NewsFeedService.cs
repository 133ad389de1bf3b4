/*
 * Static access to the news feed. Load fetches news.txt from the CDN service, caches the text in
 * Content and raises LoadComplete or LoadError. Images go through a separate CDN service that
 * returns binary responses and is created on first use of Service. DownloadImageFromServer keeps
 * one download in flight per URL in a shared list: a second request for the same URL only adds its
 * handlers to the existing download. Each download removes itself when it ends, and the list is
 * set to null once it is empty. ClearDonwloading drops all pending downloads and disposes the
 * image service.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.NetworkClasses;

namespace Assets.Scripts
{
	public class NewsFeed
	{
		private static CDNOnlineService _service;

		private static CDNOnlineService _bservice;

		private static List<NewsFeedImageDownloadData> _imagesToDownload;

		private static string _content = null;

		public static event EventHandler<EventArgs> LoadComplete;

		public static event EventHandler<EventArgs> LoadError;

		public static bool ContentLoaded
		{
			get
			{
				return _content != null;
			}
		}

		public static string Content
		{
			get
			{
				return _content;
			}
		}

		public static CDNOnlineService Service
		{
			get
			{
				if (_bservice == null)
				{
					_bservice = new CDNOnlineService("public-storage")
					{
						GetBinaryResponse = true
					};
				}
				return _bservice;
			}
		}

		public static void Load()
		{
			if (_service == null)
			{
				_service = (CDNOnlineService)OnlineServiceLocator.GetOnlineService(OnlineServiceKey.CDN);
			}
			// A random nine-digit seed, zero-padded by D9 (42 becomes 000000042), goes into the
			// query so each load asks for a different URL.
			string text = new Random((int)DateTime.Now.Ticks).Next(1000000000).ToString("D9");
			// Only the newest load is kept, because earlier pending requests on the text service
			// are cancelled.
			_service.CancelAllRequests();
			_service.Request("news.txt?seed=" + text, requestCompleteHandler, 15000, 3);
		}

		private static void requestCompleteHandler(OnlineRequest request, object data)
		{
			if (request.Success)
			{
				// A payload that is not a string leaves Content null, so ContentLoaded stays false
				// even though LoadComplete fires.
				_content = data as string;
				if (NewsFeed.LoadComplete != null)
				{
					NewsFeed.LoadComplete(null, new EventArgs());
				}
			}
			else if (NewsFeed.LoadError != null)
			{
				NewsFeed.LoadError(null, new EventArgs());
			}
		}

		public static void DownloadImageFromServer(string imageURL, EventHandler<EventArgs> downloadCompleted, EventHandler<EventArgs> downloadFailed = null)
		{
			if (!ImageAlreadingDownloading(imageURL, downloadCompleted, downloadFailed))
			{
				NewsFeedImageDownloadData newsFeedImageDownloadData = new NewsFeedImageDownloadData();
				newsFeedImageDownloadData._imageURL = imageURL;
				newsFeedImageDownloadData._downloadCompleted += downloadCompleted;
				// A null downloadFailed leaves the event empty, which lets StartDownload attach
				// its logging handler.
				newsFeedImageDownloadData._downloadFailed += downloadFailed;
				// The entry is listed before the download starts, so a later request for the same
				// URL finds it and joins it.
				AddToDownloadingImages(newsFeedImageDownloadData);
			}
		}

		private static bool ImageAlreadingDownloading(string imageURL, EventHandler<EventArgs> downloadCompleted, EventHandler<EventArgs> downloadFailed)
		{
			if (_imagesToDownload != null)
			{
				NewsFeedImageDownloadData newsFeedImageDownloadData = _imagesToDownload.Find((NewsFeedImageDownloadData _data) => _data._imageURL.Equals(imageURL));
				if (newsFeedImageDownloadData != null)
				{
					newsFeedImageDownloadData._downloadCompleted += downloadCompleted;
					newsFeedImageDownloadData._downloadFailed += downloadFailed;
					return true;
				}
			}
			return false;
		}

		private static void AddToDownloadingImages(NewsFeedImageDownloadData data)
		{
			if (_imagesToDownload == null)
			{
				_imagesToDownload = new List<NewsFeedImageDownloadData>();
			}
			_imagesToDownload.Add(data);
			data.StartDownload();
		}

		public static void RemoveFromDownloadingImages(NewsFeedImageDownloadData data)
		{
			if (_imagesToDownload != null)
			{
				_imagesToDownload.Remove(data);
				// An empty list is reset to null, so the next download starts a new list.
				if (_imagesToDownload.Count == 0)
				{
					_imagesToDownload = null;
				}
			}
		}

		public static void ClearDonwloading()
		{
			// Late completions after this find a null list, and RemoveFromDownloadingImages
			// ignores them.
			if (_imagesToDownload != null)
			{
				_imagesToDownload = null;
				Service.Dispose();
			}
		}
	}
}
