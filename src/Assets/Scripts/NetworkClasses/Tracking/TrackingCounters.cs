using Assets.Scripts.DataHolders;

namespace Assets.Scripts.NetworkClasses
{
    public class TrackingCounters
    {
        private static TrackingCounters _instance;

        private ProfileSession _session;

        public static TrackingCounters Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TrackingCounters();
                }
                return _instance;
            }
        }

        private static NodeProfile Profile
        {
            get
            {
                ProfileSession session = Menu.ClientProfileSession;
                return session != null ? session.Profile : null;
            }
        }

        public void InitializeTrackingCounters()
        {
            if (Menu.ClientProfileSession == null || Menu.ClientProfileSession == _session)
            {
                return;
            }
            if (_session != null)
            {
                _session.ProfileReady -= ProfileReadyHandler;
            }
            _session = Menu.ClientProfileSession;
            _session.ProfileReady += ProfileReadyHandler;
        }

        private void ProfileReadyHandler(NodeProfile profile)
        {
            if (Globals.TrackingEventGenerator != null)
            {
                Globals.OnPlayerLoggedIn();
            }
            else
            {
                TrackingManager.Init();
                TrackingManager.Reset();
            }
            TrackingManager.PlayerId = profile.id;
            SendPlayerRecapEvent();
        }

        public void SendCoinsVariationData(int coinsVariation, CoinsVariationChangeReason changeReason, string houstonId)
        {
            NodeProfile profile = Profile;
            CoinsVariationData data = new CoinsVariationData
            {
                CoinsBalance = profile != null ? profile.Currency : 0,
                CoinsVariation = coinsVariation,
                HoustonId = houstonId,
                ChangeReason = (int)changeReason,
                ChangeReasonId = changeReason.ToString()
            };
            TrackingManager.SendEvent("custom.coins.variation", data);
        }

        public void SendCraftVariationData(int craftVariation, CraftVariationChangeReason changeReason, bool isFoiled, int cardId, CardAlternateRarity rarity)
        {
            NodeProfile profile = Profile;
            CraftVariationData data = new CraftVariationData
            {
                CraftBalance = profile != null ? profile.CraftCurrency : 0,
                CraftVariation = craftVariation,
                ChangeReason = (int)changeReason,
                CardIdCrafted = cardId,
                CardVersionCrafted = (int)rarity,
                IsFoiled = isFoiled
            };
            TrackingManager.SendEvent("custom.craft.variation", data);
        }

        public void SendCollectionVariationData(int cardId, CollectionVariationChangeReason changeReason, CardAlternateRarity rarity, int amount)
        {
            CollectionVariationData data = new CollectionVariationData
            {
                CardId = cardId,
                CardVersion = (int)rarity,
                CardNb = amount,
                ChangeReason = changeReason.ToString()
            };
            TrackingManager.SendEvent("custom.collection.variation", data);
        }

        public void SendPlayerRecapEvent()
        {
            NodeProfile profile = Profile;
            if (profile == null || profile.data == null || profile.data.sec == null)
            {
                return;
            }

            NodeProfileSecuredData sec = profile.data.sec;
            TrackingCounterSecuredData counters = sec.TrackingCountersData;
            PlayerRecapData data = new PlayerRecapData
            {
                Device = Globals.IsRunningOnMobile() ? "Mobile" : "PC",
                MaxCoins = counters.MaxCoins,
                CurrentCoins = sec.currency,
                TotalCoins = counters.TotalCoins,
                PacksBought = sec.openedPackCount,
                CurrentCraftCurrency = sec.craftCurrency,
                TotalCraftCurrency = counters.TotalCraftCurrency,
                CurrentRank = sec.rank,
                MaxRank = counters.MaxRank,
                CurrentElo = sec.ActualElo,
                MaxElo = counters.MaxElo,
                TotNbDailyQuest = sec.questDay,
                FighterLvl = sec.level[(int)CharacterClassType.Fighter],
                HunterLvl = sec.level[(int)CharacterClassType.Hunter],
                KnightLvl = sec.level[(int)CharacterClassType.Knight],
                MechaLvl = sec.level[(int)CharacterClassType.Mecha],
                NinjaLvl = sec.level[(int)CharacterClassType.Ninja],
                PirateLvl = sec.level[(int)CharacterClassType.Pirate],
                ScientistLvl = sec.level[(int)CharacterClassType.Scientist],
                SoldierLvl = sec.level[(int)CharacterClassType.Soldier],
                WizardLvl = sec.level[(int)CharacterClassType.Wizard]
            };
            data.UpdateTotalLevel();
            TrackingManager.SendEvent("custom.player.recap", data);
        }
    }
}
