/*
 * Drives a paged news popup that shows fetched news items as banners in a scrolling list, with one
 * notifier per page and a highlight over the current one. InitializeInGameNewsPopup must run
 * before the popup is used: it sets the page count, instantiates banner and notifier objects, then
 * fills them from the news array. Forward and backward buttons move a shared scroller and
 * re-evaluate which direction is still allowed, and each page change or enable first hides the
 * banners while a noise animation plays. Show and Hide pair the popup with an Android back-key
 * listener so the back key closes it.
 */
using System.Collections;
using Assets.Scripts.Mono;
using Assets.Scripts.Mono.Common;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.IngameNews
{
	public class InGameNewsPopup : UIBase
	{
		public Image NewsItemHighlight;
		public GameObject IngameNewsPopupItemPrefab;
		public GameObject IngameNewsNotifierPrefab;
		public GridLayoutGroup IngameNewsGridLayoutGroupNewsItems;
		public GridLayoutGroup IngameNewsGridLayoutGroupNotifiers;

		[SerializeField] protected Button _dismissButton;
		[SerializeField] protected Button _forwardButton;
		[SerializeField] protected Button _backwardButton;

		private GameObject[] newsItemNotifiers;
		private InGameNewsPopupItem[] ingameNewsItems;
		private InGameNewsScroller newsItemScroller;

		private Animation newsNoiseAnimation
		{
			get { return gameObject.GetComponentInChildren<Animation>() ?? new Animation(); }
		}

		void Awake()
		{
			newsItemScroller = gameObject.GetComponentInChildren<InGameNewsScroller>();
			// Subscribed once here so scroll-driven page changes move the highlight even when the
			// buttons were not used.
			newsItemScroller.OnScrolledToNewItem += HighlightCurrentPage;
			newsItemScroller.ScrollAnimationType = NewsScrollAnimationType.NEWSSCROLL_ANIMATE_CIRCULAR;

			Canvas c = GetComponentInChildren<Canvas>();

			if (c != null)
			{
				c.EnableBestCanvasScaler();
			}
		}

		// Use this for initialization
		void Start()
		{
			// Deactivates the templates so only the instantiated copies, which are activated
			// explicitly, are shown.
			IngameNewsPopupItemPrefab.SetActive(false);
			IngameNewsNotifierPrefab.SetActive(false);
		}

		protected virtual void OnEnable()
		{
			// Listeners are added on every enable and all removed on disable, so repeated enable
			// and disable cycles never stack duplicate handlers.
			PlayNoiseAnimation();
			_dismissButton.onClick.AddListener(Hide);
			_forwardButton.onClick.AddListener(OnForward);
			_backwardButton.onClick.AddListener(OnBackward);
			ToggleForwardButtonInteractable();
			ToggleBackwardButtonInteractable();
		}

		protected virtual void OnDisable()
		{
			_dismissButton.onClick.RemoveAllListeners();
			_forwardButton.onClick.RemoveAllListeners();
			_backwardButton.onClick.RemoveAllListeners();
			// Stopping coroutines can leave the banner grid inactive mid-animation; the next
			// OnEnable replays the animation and restarts the coroutine that reactivates it.
			StopAllCoroutines();
		}

		/// <summary>
		/// Initialize In game news Popup with the received newsItems
		/// </summary>
		public void InitializeInGameNewsPopup(int pagesToScroll, InGameNewsItem[] newsItems)
		{
			// newsItems.Length must not exceed pagesToScroll, because the banner array is sized
			// from it before UpdateNewsItems indexes up to Length + 1.
			newsItemScroller.PagesToScroll = pagesToScroll;
			CreateNewsItems();
			UpdateNewsItems(newsItems);
		}

		void Update()
		{
			if(newsItemScroller.PagesToScroll > 1)
			{
				HighlightCurrentPage();
			}
		}

		/// <summary>
		/// Create the prefab items for news banners and notifiers as prefab GameObject in the games world space
		/// </summary>
		void CreateNewsItems()
		{
			// Two extra banner slots surround the real pages; in circular mode slot 0 mirrors the
			// last item and the final slot mirrors the first, so scrolling past either end shows
			// the wrapped neighbour.
			ingameNewsItems = new InGameNewsPopupItem[newsItemScroller.PagesToScroll + 2];
			newsItemNotifiers = new GameObject[newsItemScroller.PagesToScroll];

			for (int i = 0; i < ingameNewsItems.Length; i++)
			{
				GameObject newsItem = Instantiate(IngameNewsPopupItemPrefab);
				ingameNewsItems[i] = newsItem.GetComponent<InGameNewsPopupItem>();
				newsItem.transform.SetParent(newsItemScroller.GetComponent<ScrollRect>().content.transform);
				newsItem.transform.localScale = Vector3.one;
				newsItem.SetActive(true);
			}

			for (int i = 0; i < newsItemNotifiers.Length; i++)
			{
				GameObject newsItemNotifier = Instantiate(IngameNewsNotifierPrefab);
				newsItemNotifier.transform.SetParent(IngameNewsGridLayoutGroupNotifiers.transform);
				newsItemNotifier.transform.localScale = Vector3.one;
				newsItemNotifier.SetActive(true);
				newsItemNotifiers[i] = newsItemNotifier;
			}
		}

		/// <summary>
		/// Update the news items after the news is fetched from the server
		/// </summary>
		/// <param name="IngameNewsItemsToShow">news items to be inflated in the game</param>
		public void UpdateNewsItems(InGameNewsItem[] IngameNewsItemsToShow)
		{
			// Only Show the news Items if there is atleast one item
			if (IngameNewsItemsToShow != null && IngameNewsItemsToShow.Length > 0)
			{
				newsItemScroller.PagesToScroll = IngameNewsItemsToShow.Length;

				// Set the appropriate title and texts for each news item banner items based on the loaded items from server
				for (int i = 1; i < IngameNewsItemsToShow.Length + 1; i++)
				{
					ingameNewsItems[i].TitleText = IngameNewsItemsToShow[i - 1].title;
					ingameNewsItems[i].BodyText = IngameNewsItemsToShow[i - 1].message;

					string mediaURL = InGameNewsHandler.GetMediaURL(IngameNewsItemsToShow[i - 1]);
					ingameNewsItems[i].SetBannerImage(mediaURL);
					// Notifiers are only shown when there is more than one page.
					newsItemNotifiers[i - 1].SetActive(newsItemScroller.PagesToScroll > 1);

					if (newsItemScroller.ScrollAnimationType == NewsScrollAnimationType.NEWSSCROLL_ANIMATE_CIRCULAR)
					{
						int index = -1;
						if (i == 1) index = IngameNewsItemsToShow.Length + 1;
						if (i == IngameNewsItemsToShow.Length) index = 0;

						if (index != -1)
						{
							ingameNewsItems[index].TitleText = IngameNewsItemsToShow[i - 1].title;
							ingameNewsItems[index].BodyText = IngameNewsItemsToShow[i - 1].message;
							ingameNewsItems[index].SetBannerImage(mediaURL);
						}
					}
				}

				if (IngameNewsGridLayoutGroupNewsItems != null && IngameNewsGridLayoutGroupNewsItems.GetComponent<RectTransform>() != null && IngameNewsItemsToShow.Length > 1)
				{
					Vector2 sizeDelta = new Vector2(IngameNewsGridLayoutGroupNewsItems.cellSize.x * 7, IngameNewsGridLayoutGroupNewsItems.cellSize.y);
					IngameNewsGridLayoutGroupNewsItems.GetComponent<RectTransform>().sizeDelta = sizeDelta;
				}
			}
		}

		private void HighlightCurrentPage()
		{
			// Skips the move while notifiers are not yet created or the current index lies beyond
			// them.
			if (newsItemNotifiers != null && newsItemNotifiers.Length > newsItemScroller.CurrentNewsItem)
			{
				NewsItemHighlight.gameObject.SetActive(newsItemScroller.PagesToScroll > 1);
				NewsItemHighlight.transform.position = newsItemNotifiers[newsItemScroller.CurrentNewsItem].transform.position;
			}
		}

		/// <summary>
		/// Set the seleced news item before displaying the popup, so that the corresponding news item is displayed in the popup
		/// </summary>
		/// <param name="pageNo">Current selected Newsfeed item page number</param>
		public void SetCurrentSelectedNews(int pageNo)
		{
			// Call before Show so the popup opens on the chosen page.
			newsItemScroller.CurrentNewsItem = pageNo;
		}

		public override void Show()
		{
			base.Show();
			// Hide pops this listener again, so every Show must be matched by one Hide.
			MsdkHandler.Instance.PushAndroidBackKeyListner(Hide, false);
			HighlightCurrentPage();
		}

		public override void Hide()
		{
			base.Hide();
			MsdkHandler.Instance.PopAndroidBackKeyListner();
		}

		/// <summary>
		/// Goes to the next news page
		/// </summary>
		protected void OnForward()
		{
			PlayNoiseAnimation();
			newsItemScroller.MoveToNextPage();
			ToggleForwardButtonInteractable();
			ToggleBackwardButtonInteractable();
		}

		/// <summary>
		/// Goes to the previous news page
		/// </summary>
		protected void OnBackward()
		{
			PlayNoiseAnimation();
			newsItemScroller.MoveToPreviousPage();
			ToggleForwardButtonInteractable();
			ToggleBackwardButtonInteractable();
		}

		private void ToggleForwardButtonInteractable()
		{
			// With 3 pages, forward is disabled at index 2 and backward at index 0.
			_forwardButton.interactable = newsItemScroller.CurrentNewsItem < newsItemScroller.PagesToScroll - 1;
		}

		private void ToggleBackwardButtonInteractable()
		{
			_backwardButton.interactable = newsItemScroller.CurrentNewsItem > 0;
		}

		private void PlayNoiseAnimation()
		{
			// The banners stay hidden until ShowNewsItemAfterAnimation sees the animation stop;
			// Stop before Play restarts it from the beginning if it was already running.
			IngameNewsGridLayoutGroupNewsItems.gameObject.SetActive(false);
			newsNoiseAnimation.Stop();
			newsNoiseAnimation.Play();
			StartCoroutine(ShowNewsItemAfterAnimation());
		}

		IEnumerator ShowNewsItemAfterAnimation()
		{
			while(newsNoiseAnimation.isPlaying)
			{
				// Polls once per frame.
				yield return null;
			}

			IngameNewsGridLayoutGroupNewsItems.gameObject.SetActive(true);
		}
	}
}
