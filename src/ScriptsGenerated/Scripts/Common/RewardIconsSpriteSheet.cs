/*
 * Maps reward types to Inspector-assigned sprites for display. The gift sprite is exposed only
 * through its own property, not through the type lookup.
 */
using Assets.Scripts.DataHolders;
using UnityEngine;

namespace Assets.Scripts.Mono.SpriteSheetsHolders.Common
{
	public class RewardIconsSpriteSheet : MonoBehaviour
	{
		[SerializeField]
		private Sprite _gift;

		[SerializeField]
		private Sprite _coins;

		[SerializeField]
		private Sprite _cardPack;

		[SerializeField]
		private Sprite _moonSlime;

		[SerializeField]
		private Sprite _card;

		[SerializeField]
		private Sprite _foildCard;

		[SerializeField]
		private Sprite _fury;

		[SerializeField]
		private Sprite _medal;

		public Sprite GetIconFromRewardType(RewardType type)
		{
			switch (type)
			{
				case RewardType.GoldCoin:
					return _coins;
				case RewardType.CardPack:
					return _cardPack;
				case RewardType.MoonSlime:
					return _moonSlime;
				case RewardType.Fury:
					return _fury;
				case RewardType.Medal:
					return _medal;
				case RewardType.Card:
				// Regular and season-reset card rewards share the plain card sprite.
				case RewardType.SeasonResetCard:
					return _card;
				case RewardType.FoilCard:
					return _foildCard;
				// Types without a mapping, including Gift-like ones handled elsewhere, log an
				// error and fall through to return null.
				default:
					Debug.LogErrorFormat("No Icon set for {0} reward", type.ToString());
					break;
			}
			return null;
		}

		public Sprite GiftIcon
		{
			get
			{
				return _gift;
			}
		}
	}
}
