/*
 * Class info panel adding a deck name, a ranked PvP switch, a fight-button glow and a rank widget
 * without stars. Each enable destroys the previous rank widget and builds a new one from the
 * client profile's current rank and position, so the shown rank follows the session. Without a
 * session the existing widget is left untouched.
 */
using Assets.Scripts.Mono.Common;
using Assets.Scripts.DataHolders;
using Assets.Scripts.Mono.Menus.Components;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Assets.Scripts.Mono.Menus.RightBodies
{
	public class ClassInfoBody : ChooseClassBody
	{
		#region Editor references
		[SerializeField]
		private TextMeshProUGUI _decknameText;

		[SerializeField]
		private SwitchButton _rankedPvpZone;

		[SerializeField]
		private RankWidget _rankWidgetPrefab;
		[SerializeField]
		private RectTransform _rankWidgetHelper;
		
		[SerializeField]
		private GameObject _fightButtonGlow;
		#endregion

		#region Private fields
		private RankWidget _rankWidget;
		#endregion

		#region MonoBehaviour
		public void OnEnable()
		{
			if (Menu.ClientProfileSession != null)
			{
				if (_rankWidget != null)
				{
					// Destroyed before it is replaced so repeated enables do not pile up widgets
					// under the helper.
					Destroy(_rankWidget.gameObject);
				}
				_rankWidget = (RankWidget)Instantiate(_rankWidgetPrefab);
				_rankWidget.GetComponent<RectTransform>().SetParentAsRectOrigin(_rankWidgetHelper);
				_rankWidget.InitWithoutStars(Menu.ClientProfileSession.Rank, Menu.ClientProfileSession.Position);
			}
		}
		#endregion

		#region Public API
		public void SetSelectedDeckName(string deckName)
		{
			_decknameText.text = deckName;
		}

		public bool RankedPvpSelected
		{
			// A hidden switch counts as not selected even if it was left on, so
			// ActivateRankedPvpZone(false) also turns ranked selection off.
			get { return _rankedPvpZone.gameObject.activeSelf && _rankedPvpZone.IsOn; }
		}

		public void ActivateRankedPvpZone(bool on)
		{
			_rankedPvpZone.gameObject.SetActive(on);
		}
		
		public void ActivateFightButtonGlow(bool on)
		{
			_fightButtonGlow.SetActive(on);
		}
		#endregion
	}
}
