/*
 * Runs an in-game news panel. Start builds a hidden popup and launches a coroutine that waits for
 * the server directory and then asks the network handler to fetch news. The fetch callback filters
 * the items through the cohort component and builds scroller pages and notifier dots. Scroller
 * events move the highlight to the current dot and open the popup for the selected page, and a
 * remote button advances the page behind a panel animation. Connection loss stops coroutines,
 * clears downloads and hides the popup.
 */
using Assets.Scripts.Mono.AssetsLoading;
using Assets.Scripts.Mono.Menus;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.IngameNews
{
	public class InGameNewsHandler : MonoBehaviour
	{
		public Image NewsItemHighlight;
		public GameObject IngameNewsItemPrefab;
		public GameObject IngameNewsNotifierPrefab;
		public GridLayoutGroup IngameNewsGridLayoutGroupNewsItems;
		public GridLayoutGroup IngameNewsGridLayoutGroupNotifiers;

		[SerializeField] protected Button _remoteButton;

		private InGameNewsScroller newsItemScroller;
		private InGameNewsNetworkHandler newsNetworkHandler;
		private InGameNewsCohortSystem cohortSystemHandler;
		private InGameNewsPopup ingameNewsPopup;
		private InGameNewsItem[] IngameNewsItemsToShow;     // Filtered after cohort system

		private InGameNewsPopupItem[] ingameNewsItems;
		private GameObject[] newsItemNotifiers;
		/// <summary>
		/// Set true when the fetch coroutine starts and false in the fetch callback or on
		/// connection loss, so OnEnable can restart a fetch that OnDisable's StopAllCoroutines cut
		/// off.
		/// </summary>
		private bool isFetchingNews;

		private Animation newsPanelAnimation
		{
			get { return gameObject.GetComponent<Animation>() ?? new Animation(); }
		}

		/// <summary>
		/// Needs an InGameNewsScroller in the children, since its events are subscribed here
		/// without a null check.
		/// </summary>
		void Awake()
		{
			newsNetworkHandler = gameObject.AddComponent<InGameNewsNetworkHandler>();
			cohortSystemHandler = gameObject.AddComponent<InGameNewsCohortSystem>();
			newsItemScroller = gameObject.GetComponentInChildren<InGameNewsScroller>();
			newsItemScroller.OnScrolledToNewItem += HighlightCurrentPage;
			newsItemScroller.OnNewsItemClicked += ShowNewsPopup;
			// Circular mode makes OnNewsFetchedFromServer fill two extra wrap-around pages.
			newsItemScroller.ScrollAnimationType = NewsScrollAnimationType.NEWSSCROLL_ANIMATE_CIRCULAR;
		}

		void OnDestroy()
		{
			NewsFeed.ClearDonwloading();
		}

		// Use this for initialization
		void Start()
		{
			InitializeInGameNewsPopup();
			StartCoroutine(StartFetchingNews());
			// The prefabs are templates that are hidden after Start; each instance is activated
			// explicitly in CreateNewsItems.
			IngameNewsItemPrefab.SetActive(false);
			IngameNewsNotifierPrefab.SetActive(false);
		}

		void OnEnable()
		{
			if (_remoteButton != null)
			{
				_remoteButton.onClick.AddListener(ChangeChannel);
			}

			if (isFetchingNews)
			{
				StartCoroutine(StartFetchingNews());
			}
		}

		void OnDisable()
		{
			if (_remoteButton != null)
			{
				// This removes every listener on the button, not only ChangeChannel.
				_remoteButton.onClick.RemoveAllListeners();
			}

			StopAllCoroutines();
		}

		public void OnConnectionLost()
		{
			StopAllCoroutines();
			isFetchingNews = false;
			NewsFeed.ClearDonwloading();

			if (ingameNewsPopup != null)
			{
				ingameNewsPopup.Hide();
			}
		}

		// Update is called once per frame
		void Update()
		{
			HighlightCurrentPage();
		}

		/// <summary>
		/// Start Fetching Ingame News
		/// </summary>
		private IEnumerator StartFetchingNews()
		{
			isFetchingNews = true;
			// Polls every 0.1 seconds until the server directory is ready, so the fetch never
			// starts before it.
			while (!ServerDirectory.IsReady)
			{
				yield return new WaitForSeconds(0.1f);
			}

			// Only the PROD Houston environment maps to production news; any other value uses the
			// dev environment.
			newsNetworkHandler.ingameNewsEnv = MsdkHandler.Instance.houstonEnv == MsdkHandler.HoustonEnv.PROD ? InGameNewsEnv.INGAMENEWSENV_PROD : InGameNewsEnv.INGAMENEWSENV_DEV;
			newsNetworkHandler.FetchInGameNews(OnNewsFetchedFromServer);
		}

		/// <summary>
		/// Show the News item popup based on the Newsfeed item selected
		/// </summary>
		void ShowNewsPopup()
		{
			ingameNewsPopup.SetCurrentSelectedNews(newsItemScroller.CurrentNewsItem);
			ingameNewsPopup.Show();
		}

		/// <summary>
		/// Instantiate and Initialize in game news popup
		/// </summary>
		private void InitializeInGameNewsPopup()
		{
			ingameNewsPopup = Instantiate(AssetLoadingUtilities.LoadMenuPrefab<InGameNewsPopup>(EMenuPrefab.NewsFeedPopup));
			ingameNewsPopup.Hide();
		}

		void CreateNewsItems()
		{
			// Two extra slots hold wrap-around copies for circular scrolling. For 3 items there
			// are 5 slots: slot 0 holds item 3, slots 1 to 3 hold items 1 to 3, and slot 4 holds
			// item 1. There is one notifier per real item.
			ingameNewsItems = new InGameNewsPopupItem[newsItemScroller.PagesToScroll + 2];
			newsItemNotifiers = new GameObject[newsItemScroller.PagesToScroll];

			for (int i = 0; i < ingameNewsItems.Length; i++)
			{
				GameObject newsItem = Instantiate(IngameNewsItemPrefab);
				ingameNewsItems[i] = newsItem.GetComponent<InGameNewsPopupItem>();
				// Reparenting keeps the world position by default, so the local scale is reset to
				// one afterward.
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

		public void OnNewsFetchedFromServer()
		{
			isFetchingNews = false;
			IngameNewsItemsToShow = cohortSystemHandler.GetFilterdNewsItems(newsNetworkHandler.newsItems);
			// A null result returns before the popup is initialized and before any pages are
			// built.
			if (IngameNewsItemsToShow == null)
			{
				return;
			}

			// The popup receives the filtered list even when it is empty. Pages are built only
			// when there is at least one item.
			ingameNewsPopup.InitializeInGameNewsPopup(IngameNewsItemsToShow.Length, IngameNewsItemsToShow);

			// Only Show the news Items if there is atleast one item
			if (IngameNewsItemsToShow != null && IngameNewsItemsToShow.Length > 0)
			{
				newsItemScroller.PagesToScroll = IngameNewsItemsToShow.Length;
				CreateNewsItems();

				// Page slot i shows item i-1, because slot 0 is reserved for the wrap copy.
				for (int i = 1; i < IngameNewsItemsToShow.Length + 1; i++)
				{
					ingameNewsItems[i].TitleText = IngameNewsItemsToShow[i - 1].title;
					ingameNewsItems[i].SetBannerImage(GetMediaURL(IngameNewsItemsToShow[i - 1]));
					newsItemNotifiers[i - 1].SetActive(true);

					if (newsItemScroller.ScrollAnimationType == NewsScrollAnimationType.NEWSSCROLL_ANIMATE_CIRCULAR)
					{
						int index = -1;
						// The first item is copied into the last slot, and the last item is copied
						// into slot 0.
						if (i == 1) index = IngameNewsItemsToShow.Length + 1;
						if (i == IngameNewsItemsToShow.Length) index = 0;

						if (index != -1)
						{
							ingameNewsItems[index].TitleText = IngameNewsItemsToShow[i - 1].title;
							ingameNewsItems[index].SetBannerImage(GetMediaURL(IngameNewsItemsToShow[i - 1]));
						}
					}
				}
			}
		}

		public static string GetMediaURL(InGameNewsItem newsItem)
		{
			string url = newsItem.mediaURL;

			// A non-empty links.param takes the place of mediaURL as the banner address.
			if (newsItem.links.param != null && newsItem.links.param != string.Empty)
			{
				url = newsItem.links.param;
			}

			return url;
		}

		private void HighlightCurrentPage()
		{
			// Runs from both Update and the scroll event. The bound check keeps CurrentNewsItem
			// within the notifier array before the highlight moves onto that dot.
			if (newsItemNotifiers != null && newsItemNotifiers.Length > newsItemScroller.CurrentNewsItem)
			{
				NewsItemHighlight.gameObject.SetActive(true);
				NewsItemHighlight.transform.position = newsItemNotifiers[newsItemScroller.CurrentNewsItem].transform.position;
			}
		}

		/// <summary>
		/// Tears down the popup, pages and notifiers and resets the scroller. The popup is
		/// recreated before refetching, because the fetch callback calls into it.
		/// </summary>
		private void ReloadContent()
		{
			//Destroy old content
			DestroyObject(ingameNewsPopup.gameObject);
			ingameNewsPopup = null;

			if (ingameNewsItems != null)
			{
				for (int i = 0; i < ingameNewsItems.Length; i++)
				{
					DestroyObject(ingameNewsItems[i].gameObject);
				}
			}
			ingameNewsItems = null;

			if (newsItemNotifiers != null)
			{
				for (int i = 0; i < newsItemNotifiers.Length; i++)
				{
					DestroyObject(newsItemNotifiers[i]);
				}
			}
			newsItemNotifiers = null;

			newsItemScroller.PagesToScroll = 0;
			newsItemScroller.CurrentNewsItem = 0;
			NewsItemHighlight.gameObject.SetActive(false);

			//move to start and reload
			newsItemScroller.ResetToStart();
			InitializeInGameNewsPopup();
			StartCoroutine(StartFetchingNews());
		}

		/// <summary>
		/// Change channel on remote click.
		/// </summary>
		private void ChangeChannel()
		{
			PlayPanelAnimation();
			newsItemScroller.MoveToNextPage();
		}

		private void PlayPanelAnimation()
		{
			// The item grid stays hidden while the panel animation plays. Calling Stop and then
			// Play restarts the animation from the beginning on repeated clicks.
			IngameNewsGridLayoutGroupNewsItems.gameObject.SetActive(false);
			newsPanelAnimation.Stop();
			newsPanelAnimation.Play();
			StartCoroutine(ShowNewsItemAfterAnimation());
		}

		IEnumerator ShowNewsItemAfterAnimation()
		{
			// Checks once per frame until the animation finishes, then shows the grid again.
			while(newsPanelAnimation.isPlaying)
			{
				yield return null;
			}

			IngameNewsGridLayoutGroupNewsItems.gameObject.SetActive(true);
		}
	}
}
