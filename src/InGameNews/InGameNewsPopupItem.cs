using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.IngameNews
{
	public class InGameNewsPopupItem : MonoBehaviour
	{
		public Image NewsBanner;
		public TextMeshProUGUI NewsTitle;
		public TextMeshProUGUI NewsBody;

		private string imageURL = string.Empty;
		/// <summary>
		/// Allows one retry for each SetBannerImage call.
		/// </summary>
		private bool downloadRetried = false;
		private ScrollRect newsContentScrollRect;

		public string TitleText
		{
			get { return NewsTitle == null ? string.Empty : NewsTitle.text; }
			set
			{
				if (NewsTitle != null)
				{
					NewsTitle.text = value;
				}
			}
		}

		public string BodyText
		{
			get { return NewsBody == null ? string.Empty : NewsBody.text; }
			set
			{
				if (NewsBody != null)
				{
					NewsBody.text = value;

					// A coroutine cannot start on an inactive object. OnEnable redoes the resize
					// once the object becomes active.
					if(isActiveAndEnabled)
					{
						StartCoroutine(UpdateRectHeight());
					}
				}
			}
		}

		void OnEnable()
		{
			if (NewsBody != null)
			{
				StartCoroutine(UpdateRectHeight());
			}
		}

		private IEnumerator UpdateRectHeight()
		{
			// Wait for end of frame is used here because the size change of RectTransform is not reflected immediately when we set the height. So we wait for the frame to end before reevaluating the height and apply it for the scrollrect
			yield return new WaitForEndOfFrame();

			if(newsContentScrollRect == null)
			{
				newsContentScrollRect = gameObject.GetComponentInChildren<ScrollRect>();
			}

			Rect rect = NewsBody.gameObject.GetComponent<RectTransform>().rect;
			// The width is kept and the height grows to fit the text, so the scroll rect can
			// scroll through all of it.
			NewsBody.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(rect.width, NewsBody.preferredHeight);

			// Scroll to top. Vertical Normalized position is 1 when scrolled to top and 0 when scrolled to bottom
			if (newsContentScrollRect != null)
			{
				newsContentScrollRect.verticalNormalizedPosition = 1;
			}
		}

		public void SetBannerImage(string imageURL)
		{
			this.imageURL = imageURL;
			// Reset so each new URL gets its own retry.
			downloadRetried = false;
			NewsFeed.DownloadImageFromServer(imageURL, OnDownloadCompleted, OnDownloadFailed);
		}

		public void OnDownloadFailed(object sender, EventArgs e)
		{
			// A second failure is ignored and the banner keeps its current sprite.
			if (downloadRetried)
			{
				return;
			}
			downloadRetried = true;
			NewsFeed.DownloadImageFromServer(imageURL, OnDownloadCompleted, OnDownloadFailed);
		}

		public void OnDownloadCompleted(object sender, EventArgs e)
		{
			object data = (e as NewsFeedDonwloadImageEventArgs).data;
			// 64x64 is only a starting size. LoadImage resizes the texture to the image, so the
			// sprite rect uses the loaded width and height.
			Texture2D texture = new Texture2D(64, 64, TextureFormat.ARGB32, false);
			texture.LoadImage(data as byte[]);
			NewsBanner.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f);
			// Set to white so the sprite shows without a tint.
			NewsBanner.color = Color.white;
		}
	}
}
