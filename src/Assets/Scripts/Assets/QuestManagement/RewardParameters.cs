/*
 * Builds the description of a single reward: its type, amount, card id, and the gift-box, VIP and
 * foil flags. A constructor fixes the type and flags, and the caller then fills in the rest with
 * SetRewardCard, ComputeAmount or SetRewardValueId. Card ids are drawn from the global card
 * database. Every random choice uses the System.Random the caller passes in, so the same seeded
 * generator reproduces the same rewards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.DataHolders;
using UnityEngine;

namespace Assets.Scripts
{
    [Serializable]
    public class RewardParameters
    {
        public RewardParameters(RewardType type, bool isInGiftBox, bool isVipReward)
        {
            Type = type;
            IsInGiftBox = isInGiftBox;
            IsVipReward = isVipReward;
        }

        /// <summary>
        /// Shorthand for a plain gold-coin reward that is neither in a gift box nor a VIP reward.
        /// </summary>
        public RewardParameters(int coins) : this(RewardType.GoldCoin, false, false)
        {
            SetAmount(coins);
        }

        public RewardType Type { get; private set; }

        public int ValueId { get; private set; }

        public int Amount { get; private set; }

        public bool IsInGiftBox { get; private set; }

        public bool IsVipReward { get; private set; }
        
        public bool IsFoilCard { get; private set; }

        private void SetAmount(int amount)
        {
            Amount = amount;
        }

        /// <summary>
        /// A season reset card picks both its set and its foil flag at random. For other reward
        /// types, only SpecificCard and Random card types assign ValueId, and any other card type
        /// leaves it unchanged.
        /// </summary>
        public void SetRewardCard(TaskRewardParameterHolder rewardInfo, System.Random randomSeed)
        {
            if(rewardInfo.RewardType == RewardType.SeasonResetCard)
            {
                ValueId = ComputeSeasonResetCard(rewardInfo.RewardCardInfo.Rarity, randomSeed);
            }
            else
            {
                switch(rewardInfo.RewardCardInfo.CardType)
                {
                    case RewardCardInfoHolder.RewardCardType.SpecificCard:
                        ValueId = rewardInfo.ValueId;
                        break;
                    case RewardCardInfoHolder.RewardCardType.Random:
                        ValueId = GetRandomCardId(rewardInfo.RewardCardInfo.CardSet, 
                            rewardInfo.RewardCardInfo.Rarity,
                            randomSeed);
                        break;
                }
            }
            
            // This only ever sets the flag to true and never clears it, so a foil roll made by
            // ComputeSeasonResetCard is kept.
            if (rewardInfo.RewardType == RewardType.FoilCard)
            {
                IsFoilCard = true;
            }
        }

        private int ComputeSeasonResetCard(CardRarity rarity, System.Random randomSeed)
        {
            // Next(100) returns 0 to 99, so values 0 through 5 make the card foil: a chance of 6
            // in 100.
            IsFoilCard = randomSeed.Next(100) <= 5;

            var cardSet = ComputeSeasonResetCardSet(randomSeed);
            return GetRandomCardId(cardSet, rarity, randomSeed);
        }

        private CardSet ComputeSeasonResetCardSet(System.Random randomSeed)
        {
            // Values 0 to 49 choose Hero, which is half of the 100 possible values. Any other
            // value falls through to a uniform pick among the rewardable sets.
            var percentage = randomSeed.Next(0, 100);
            
            if(percentage < 50)
            {
                return CardSet.Hero;
            }
            
            var availableCardSets = GenerateAvailableCardSets();
                            
            percentage = randomSeed.Next(0, availableCardSets.Count());
            return availableCardSets[percentage];
        }

        private List<CardSet> GenerateAvailableCardSets()
        {
            var availableCardSets = new List<CardSet>();
            
            // Casting each index to CardSet requires the enum's values to run contiguously from 0
            // up to its member count.
            for (var i = 0; i < EnumUtils.GetCount<CardSet>(); ++i)
            {
                var cardSet = (CardSet) i;
                if (GameTools.IsRewardableCardSet(cardSet))
                {
                    availableCardSets.Add(cardSet);
                }
            }

            return availableCardSets;
        }

        private int GetRandomCardId(CardSet cardSet, CardRarity rarity, System.Random randomSeed)
        {
            var cards = new List<Assets.Scripts.DataHolders.CardHolder>();
            // Any acts as a wildcard on either axis. With both set to Any, the second branch keeps
            // every card in the database.
            if (cardSet != CardSet.Any && rarity != CardRarity.Any)
            {
                cards = Globals.CardsDatabase.Cards.FindAll(card => card.CardSet == cardSet && card.Rarity == rarity);
            }
            else if (cardSet == CardSet.Any)
            {
                cards = Globals.CardsDatabase.Cards.FindAll(card => rarity == CardRarity.Any || card.Rarity == rarity);
            }
            else if (rarity == CardRarity.Any)
            {
                cards = Globals.CardsDatabase.Cards.FindAll(card => card.CardSet == cardSet);
            }

            // Returns -1 when no card matches; otherwise it returns the DatabaseId of a uniformly
            // chosen match.
            return cards.Count == 0 ? -1 : cards.ElementAt(randomSeed.Next(0, cards.Count)).DatabaseId;
        }

        public void ComputeAmount(TaskRewardParameterHolder rewardHolder, System.Random randomSeed)
        {
            var amount = 0;
            switch (rewardHolder.AmountType)
            {
                case TaskRewardParameterHolder.RewardAmountType.SingleValue:
                    amount = rewardHolder.MinAmount;
                    break;
                case TaskRewardParameterHolder.RewardAmountType.Range:
                    amount = rewardHolder.MinAmount;
                    break;
                default:
                    amount = rewardHolder.MinAmount;
                    break;
            }

            if(rewardHolder.RewardType == RewardType.GoldCoin || rewardHolder.RewardType == RewardType.MoonSlime)
            {
                // Coin and slime amounts are rounded to the nearest multiple of 5. For example, 37
                // gives 7.4, which rounds to 7 and then becomes 35, while 38 gives 7.6, which
                // becomes 40.
                amount = (int)Math.Round((amount / 5.0f)) * 5;
            }

            SetAmount(amount);
        }

        /// <summary>
        /// Sets the card or item id directly, without the random selection done in SetRewardCard.
        /// </summary>
        public void SetRewardValueId(int valueId)
        {
            ValueId = valueId;
        }
    }
}
