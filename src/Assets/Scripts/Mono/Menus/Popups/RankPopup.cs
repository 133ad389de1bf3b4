/*
 * Rank popup showing a title, text and a rank widget with stars. The widget is built once in Awake
 * under a helper RectTransform and refilled by each Display, and unlike the base, Display turns
 * the close button on. An optional dismiss callback is hooked to the close button and unhooked in
 * Revoke, so it applies to one showing only.
 */
using Assets.Scripts.Mono.Common;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Mono.Menus.Popups
{
	public class RankPopup : BasicPopup
	{
		[SerializeField]
		private TextMeshProUGUI _title;

		[SerializeField]
		private TextMeshProUGUI _content;

		[SerializeField]
		private RankWidget _rankWidgetPrefab;

		[SerializeField]
		private RectTransform _rankWidgetHelper;

		private RankWidget _rankWidget;
		private UnityAction _callback;

		#region MonoBehaviour
		protected override void Awake()
		{
			base.Awake();

			InitCanvas();
			InitRankWidget();
		}

        private void InitCanvas()
        {
            Canvas popupCanvas = GetComponentInChildren<Canvas>();
            if(popupCanvas != null)
                popupCanvas.EnableBestCanvasScaler();
        }

		private void InitRankWidget()
		{
			_rankWidget = (RankWidget)Instantiate(_rankWidgetPrefab);
			// Placed at the helper's origin, so the helper object decides where the widget sits.
			_rankWidget.GetComponent<RectTransform>().SetParentAsRectOrigin(_rankWidgetHelper);
		}
		#endregion

		#region Public API
		public void Display(string title, string content, int rank, int stars, int position)
		{
			Display();
			ActivateCloseButton(true);
			_title.text = title;
			_content.text = content;
			_rankWidget.InitWithStars(rank, stars, position);
		}

		public override void Revoke()
		{
			base.Revoke();

			if(_callback != null)
			{
				CloseButton.onClick.RemoveListener(_callback);
				// Cleared so a later Revoke does not try to remove the same listener again.
				_callback = null;
			}
		}

		public void SetDismissAction(UnityAction callback)
		{
			// A null callback is ignored and leaves any stored callback in place.
			if(callback != null)
			{
				_callback = callback;
				CloseButton.onClick.AddListener(callback);
			}
		}
		#endregion
	}
}
