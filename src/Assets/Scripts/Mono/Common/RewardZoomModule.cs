/*
 * Fills a reward zoom view for one reward: Initialize branches on the reward type, sets the
 * localized title, then instantiates the matching visual under the helper transform. Cards and
 * foil cards share one path through a runtime-loaded 2D card prefab. Fury rewards use a serialized
 * prefab filled with the card database's name and description, and costumes use a plain serialized
 * prefab. Each spawned visual is moved onto this object's layer so it matches the rest of the
 * view.
 */
using System;
using Assets.Scripts.DataHolders;
using Assets.Scripts.Localization;
using Assets.Scripts.Mono.AssetsLoading;
using Assets.Scripts.Mono.Menus.Components;
using TMPro;
using UnityEngine;

// ReSharper disable Unity.IncorrectMonoBehaviourInstantiation
namespace Assets.Scripts.Mono.Common
{
    public partial class RewardZoomModule : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _titleText;
        /// <summary>
        /// Parent transform for every spawned reward visual.
        /// </summary>
        [SerializeField] private Transform _rewardHelper;

        // reward prefabs
        [SerializeField] private GameObject _costumeRewardPrefab;
        [SerializeField] private FuryRewardZoomModule _furyRewardPrefab;

        public void Initialize(RewardParameters reward)
        {
            // Types outside these five cases match no branch, so nothing is spawned and the title
            // keeps its previous text.
            switch (reward.Type)
            {
                case RewardType.Card:
                    InitCardDisplay(reward.ValueId, false);
                    break;
                case RewardType.FoilCard:
                    InitCardDisplay(reward.ValueId, true);
                    break;
                case RewardType.SeasonResetCard:
                    // Season reset cards take their foil flag from the reward itself instead of a
                    // fixed value.
                    InitCardDisplay(reward.ValueId, reward.IsFoilCard);
                    break;
                case RewardType.Fury:
                    InitFuryDisplay(reward.ValueId);
                    break;
                case RewardType.Costume:
                    InitCostumeDisplay(reward);
                    break;
            }
        }

        private void InitCardDisplay(int rewardCardId, bool isFoil)
        {
            _titleText.text = Strings.Get(StringID.REWARD_NEW_CARD);
            GraphicCard2d card2DPrefab = AssetLoadingUtilities.LoadGraphicCard2DPrefab();
            GraphicCard2d card2DInstance = Instantiate(card2DPrefab);
            card2DInstance.transform.SetParentAsOrigin(_rewardHelper);
            card2DInstance.Initialize(rewardCardId, isFoil);

            // Puts the whole spawned card hierarchy on this module's layer.
            card2DInstance.gameObject.SetLayerRecursively(this.gameObject.layer);
        }

        private void InitFuryDisplay(int rewardFuryId)
        {
            _titleText.text = Strings.Get(StringID.REWARD_NEW_FURY);
            FuryRewardZoomModule instance = Instantiate(_furyRewardPrefab);
            instance.transform.SetParentAsOrigin(_rewardHelper);
            
            // The fury ID is looked up in the card database; a null result logs an error and
            // returns before the texts and layer are set.
            CardHolder cardData = Globals.CardsDatabase.FindCard(rewardFuryId);
            if (cardData == null)
            {
                Debug.LogError("No fury found with ID: " + rewardFuryId);
                return;
            }

            instance.SetTexts(cardData.Name, cardData.CardDescription);
            instance.gameObject.SetLayerRecursively(this.gameObject.layer);
        }

        private void InitCostumeDisplay(RewardParameters reward)
        {
            _titleText.text = Strings.Get(StringID.SHOP_BTN_COSTUME);
            GameObject instance = Instantiate(_costumeRewardPrefab);
            instance.transform.SetParentAsOrigin(_rewardHelper);
            instance.SetLayerRecursively(this.gameObject.layer);
        }
    }
}
