/*
 * Displays a card and builds its text from either static database data (CardHolder) or a live
 * in-game Card, preferring the live card's values whenever one is set. Initialize stores the data
 * and forwards it to CardCharacteristicsModule, choosing gameplay or plain initialization.
 * ComputeCardDescription and ComputeTipsList later read the same two fields to produce localized
 * text. Rarity icons come from a static sprite sheet that LoadRarityIcons has to fill before
 * GetRarityIcon is used, and Highlight, Unlight and the rarity methods toggle the feedback
 * objects.
 */
using Assets.Scripts.Mono.AssetsLoading;
using Assets.Scripts.Mono.SpriteSheetsHolders.Common;

using UnityEngine;
using System.Collections.Generic;

using DH = Assets.Scripts.DataHolders;
using L = Assets.Scripts.Localization;
using GA = Assets.Scripts.GameplayActions;
using System;

namespace Assets.Scripts.Mono.Common
{
	public class GraphicCard : MonoBehaviour
	{
		protected const string PaidAbilityDescTag = "{PAID_ABILITY}";
		private const string AddedAbilityFormatText = "[{0}]";


		#region DESIGN
		[SerializeField]
		private CardCharacteristicsModule _cardCharacteristics;
		[SerializeField]
		protected GameObject _availableLayoutFeedback;
		[SerializeField]
		protected GameObject _backLayoutFeedback;
		#endregion


		private DH.CardHolder _cardInfo;
		private Card _logicCard;
        private bool _isFoil;
		/// <summary>
		/// Static and shared by every card; it stays null until LoadRarityIcons runs.
		/// </summary>
		private static RarityIconsSpriteSheet _rarityIcons;

		#region UNITY CALLBACKS
		protected virtual void Awake()
		{
			// Starts with the playable feedback hidden until Highlight is called.
			Unlight();
		}

		protected virtual void OnDestroy()
		{
			Clear();
			_cardCharacteristics = null;
			_availableLayoutFeedback = null;
			_backLayoutFeedback = null;
		}
		#endregion


		#region METHODS
		public void Initialize(int cardId, bool isFoil)
		{
			DH.CardHolder cardInfo = Globals.CardsDatabase.FindCard(cardId);
			// Any logic card set earlier through SetLogicCard stays in place, so the gameplay path
			// below is taken unless Clear ran first.
			Initialize(cardInfo, isFoil);
		}

		public void Initialize(Card logicCard)
		{
			if( logicCard == null)
			{
				throw new ArgumentNullException("logicCard");
			}

			// Set before the inner call so Initialize sees a logic card and picks gameplay
			// initialization.
			SetLogicCard(logicCard);
			Initialize(logicCard.CardInfo, logicCard.IsFoil);
		}

		protected virtual void Initialize(DH.CardHolder cardInfo, bool isFoil)
		{
			if( cardInfo == null)
			{
				Debug.LogError("Attempt to initialize a GraphicCard with an invalid CardHolder");
			}

			_cardInfo = cardInfo;
			_isFoil = isFoil;

			// With a logic card the module shows live values; otherwise it shows database values.
			if(_logicCard != null)
			{
				_cardCharacteristics.InitializeForGameplay(_logicCard);
			}
			else
			{
				_cardCharacteristics.Initialize(_cardInfo);
			}
		}

		public virtual void Clear()
		{
			_cardInfo = null;
			_logicCard = null;
		}

		public static void LoadRarityIcons()
		{
			_rarityIcons = AssetLoadingUtilities.LoadCardRarityIconsSpriteSheet();
		}

        /// <summary>
        /// The paid-ability tag is replaced only when the database activation cost is above 0,
        /// using the live cost if a logic card exists: a database cost of 2 and a live cost of 3
        /// replace the tag with "3". Ability names are then prepended in the order Heavy,
        /// DoubleStrike, Initiative, so the last one checked ends up first. With description X,
        /// base Heavy shown as H and a gained DoubleStrike shown as D, the result is "[D], H, X".
        /// </summary>
        protected string ComputeCardDescription()
        {
            if (_cardInfo == null) return "Invalid card";

            string currentDesc = _cardInfo.CardDescription;
            if (!string.IsNullOrEmpty(currentDesc))
            {
                int modActivaitonCost = _cardInfo.ActivationCost;
                if (modActivaitonCost > 0)
                {
                    if (_logicCard != null)
                        modActivaitonCost = _logicCard.GetActivationCost();
                    currentDesc = currentDesc.Replace(PaidAbilityDescTag, modActivaitonCost.ToString());
                }
            }

            if (HasCardAbility(CardAbilities.Heavy))
                currentDesc = AddAbilityToDescription(currentDesc, StringID.CARD_DESC_HEAVY, BasicallyHasCardAbility(CardAbilities.Heavy));
            if (HasCardAbility(CardAbilities.DoubleStrike))
                currentDesc = AddAbilityToDescription(currentDesc, StringID.CARD_DESC_DOUBLE_SWING, BasicallyHasCardAbility(CardAbilities.DoubleStrike));
            if (HasCardAbility(CardAbilities.Initiative))
                currentDesc = AddAbilityToDescription(currentDesc, StringID.CARD_DESC_STARTER, BasicallyHasCardAbility(CardAbilities.Initiative));
            
            return currentDesc;
        }
        private string AddAbilityToDescription(string desc, StringID locKey, bool hasAbilityFromBase)
        {
            string abilityDesc = L.Strings.Get(locKey);

            // Brackets mark an ability the live card has but the database card lacks.
            var extraString = hasAbilityFromBase ?
                abilityDesc :
                string.Format(AddedAbilityFormatText, abilityDesc);

            // A leading comma is added only when text follows, so an empty description yields just
            // the ability name.
            if (!string.IsNullOrEmpty(desc))
                desc = ", " + desc;

            return extraString + desc;
        }
        private bool HasCardAbility( CardAbilities ability)
        {
            // Live state wins when a logic card is set, so abilities the live card reports count
            // even if the database card lacks them.
            if (_logicCard != null)
                return _logicCard.HasCardAbility(ability);
            return BasicallyHasCardAbility(ability);
        }
        private bool BasicallyHasCardAbility(CardAbilities ability)
        {
            return _cardInfo.HasCardAbility(ability);
        }
		#endregion //METHODS
		

		#region GETTERS/SETTERS
		public DH.CardHolder CardInfo
		{
			get{ return _cardInfo; }
		}
		public Card LogicCard
		{
			get{ return _logicCard; }
		}
		public int CardId
		{
			// -1 means no card data is set.
			get{ return _cardInfo != null ? _cardInfo.DatabaseId : -1; }
		}
        public bool IsFoil
        {
            get{ return _isFoil; }
        }

		protected CardCharacteristicsModule CardCharacteristics
		{
			get{ return _cardCharacteristics; }
		}

		public void SetLogicCard(Card logicCard)
		{
			_logicCard = logicCard;
		}

		public void SetOverridenManaCost(int manaCost)
		{
			_cardCharacteristics.SetOverridenManaCost(manaCost, _cardInfo.ManaCost);
		}

		protected Sprite GetRarityIcon()
		{
			return _rarityIcons.GetRarityIcon(_cardInfo.Class, _cardInfo.Rarity);
		}
		#endregion //GETTERS/SETTERS


		public void Highlight()
		{
			ActivatePlayableFxs(true);
		}

		public void Unlight()
		{
			ActivatePlayableFxs(false);
		}

		protected virtual void ActivatePlayableFxs(bool on)
		{
			if(_availableLayoutFeedback != null)
				_availableLayoutFeedback.SetActive(on);
		}

		public void ActivateRarityFxs()
		{
			// Only cards at SuperRare or above get the effect. The same rarity ramp texture goes
			// on both the front and back feedback materials.
			if( _availableLayoutFeedback == null || _cardInfo.Rarity < CardRarity.SuperRare)
				return;

			_availableLayoutFeedback.GetComponent<Renderer>().material.SetTexture("_RampTex", GraphicDataBank.Instance.RarityIconsTextures.GetRarityFxTexture(_cardInfo.Rarity));
			_availableLayoutFeedback.SetActive(true);

			_backLayoutFeedback.GetComponent<Renderer>().material.SetTexture("_RampTex", GraphicDataBank.Instance.RarityIconsTextures.GetRarityFxTexture(_cardInfo.Rarity));
			_backLayoutFeedback.SetActive(true);
		}

		public void UnactivateRarityFx()
		{
			if( _availableLayoutFeedback != null )
			{
				_availableLayoutFeedback.SetActive(false);
			}
		}

		public List<string> ComputeTipsList(bool reverseOrder)
		{
			// Tips are appended in a fixed order, which reverseOrder flips at the end; 5 is only
			// the starting capacity.
			List<string> tips = new List<string>(5);

			if( _logicCard != null )
			{
				if( _logicCard.IsFrozen )
				{
					tips.Add(L.Strings.Get(StringID.TOOLTIP_CARD_FROZEN));
				}
				if( _logicCard.IsCursed )
				{
					tips.Add(L.Strings.Get(StringID.TOOLTIP_CARD_CURSED));
				}
			}

			// Remaining uses come from the live card when one is present; a value of 0 or less, or
			// exactly 999, hides the durability tip.
			int remainingUsages = _cardInfo.UsagesCount;
			if( _logicCard != null )
			{
				remainingUsages = _logicCard.GetRemainingUsagesCount();
			}
			if( remainingUsages > 0 && remainingUsages != 999 )
			{
				tips.Add(L.Strings.GetFormat(StringID.TOOLTIP_CARD_DURABILITY, remainingUsages.ToString()));
			}

			// Shown only if the database card fades at all; the number shown is the live current
			// fading when a logic card exists.
			if( _cardInfo.Fading > 0 )
			{
				int fading = _logicCard != null ? _logicCard.GetCurrentFading() : _cardInfo.Fading;
				tips.Add(L.Strings.GetFormat(StringID.TOOLTIP_CARD_FADING, fading.ToString()));
			}
			if( _cardInfo.IsTrap )
			{
				tips.Add(L.Strings.Get(StringID.TOOLTIP_CARD_TRAP));
			}
			// Durability-activated stances get no use tip.
			if( _cardInfo.ActivationType == CardActivationType.Durability && _cardInfo.Type != CardType.Stance)
			{
				tips.Add(L.Strings.Get(StringID.TOOLTIP_CARD_USE));
			}
			if( _cardInfo.ActivationType == CardActivationType.Pay )
			{
				tips.Add(L.Strings.Get(StringID.TOOLTIP_CARD_PAY));
			}

			if( _cardInfo.HasAttackEffect() )
			{
				tips.Add(L.Strings.Get(StringID.TOOLTIP_CARD_HIT));
			}
			if( _cardInfo.HasHitEffect() )
			{
				tips.Add(L.Strings.Get(StringID.TOOLTIP_CARD_NEW_HIT));
			}
			if( _cardInfo.HasRiposteEffect() )
			{
				tips.Add(L.Strings.Get(StringID.TOOLTIP_CARD_RIPOSTE));
			}
			if( _cardInfo.HasBackstabEffect() )
			{
				tips.Add(L.Strings.Get(StringID.TOOLTIP_CARD_BWAACKSTAB));
			}
			if( _cardInfo.HasCorneredEffect() )
			{
				tips.Add(L.Strings.Get(StringID.TOOLTIP_CARD_CORNERED));
			}
			if( _cardInfo.HasGuardEffect() )
			{
				tips.Add(L.Strings.Get(StringID.TOOLTIP_CARD_GUARD));
			}

			// Double strike is also listed when CanGiveCardAbility reports it, not only when the
			// card has the ability.
			if( HasCardAbility( CardAbilities.DoubleStrike) || _cardInfo.CanGiveCardAbility(CardAbilities.DoubleStrike))
			{
				tips.Add(L.Strings.Get(StringID.TOOLTIP_CARD_DOUBLE_STRIKE));
			}
			if( HasCardAbility( CardAbilities.Heavy)) tips.Add(L.Strings.Get(StringID.TOOLTIP_CARD_HEAVY));
			if( HasCardAbility( CardAbilities.Initiative)) tips.Add(L.Strings.Get(StringID.TOOLTIP_CARD_STARTER));

			// These frozen and cursed tips come from cards that reference those statuses. They are
			// skipped when the live card is already in that state, because the same tip was added
			// at the top and would repeat.
			if(_cardInfo.IsReferencingCardStatus( CardStatus.Frozen))
			{
				if(_logicCard == null || !_logicCard.IsFrozen)
				{
					tips.Add(L.Strings.Get(StringID.TOOLTIP_CARD_FROZEN));
				}
			}
			if(_cardInfo.IsReferencingCardStatus(CardStatus.Cursed))
			{
				if(_logicCard == null || !_logicCard.IsCursed)
				{
					tips.Add(L.Strings.Get(StringID.TOOLTIP_CARD_CURSED));
				}
			}

			// Every character status except None is checked, so new enum values are picked up
			// without changes here.
			foreach( GA.CharacterStatus status in Enum.GetValues(typeof(GA.CharacterStatus)))
			{
				if(status == GA.CharacterStatus.None)
				{
					continue;
				}

				if(_cardInfo.IsReferencingCharacterStatus( status))
				{
					tips.Add(L.Strings.GetStatusDescriptionLocalizedText(status));
				}
			}

			// The card with database id 265 always gets the Moonsicked tip, in addition to any
			// statuses it references.
			if( _cardInfo.DatabaseId == 265)
			{
				tips.Add(L.Strings.GetStatusDescriptionLocalizedText(GA.CharacterStatus.Moonsicked));
			}

			if(_cardInfo.CanHeal())
			{
				tips.Add(L.Strings.Get(StringID.TOOLTIP_HEAL));
			}

			if(reverseOrder)
			{
				tips.Reverse();
			}
			return tips;
		}
	}
}
