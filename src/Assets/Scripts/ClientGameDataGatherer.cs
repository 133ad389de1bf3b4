/*
 * Collects statistics about one match for the local player and sends them as tracking events when
 * the match ends. InitializeGameData builds the recap and deck-played payloads and seeds per-card
 * counters from the local deck. Handlers registered on the game session ignore events whose actor
 * is not the owner and add counts into those payloads and into private fields. GameEndedHandler
 * fills in the final results and sends progression, quest, mission, currency, collection and rank
 * events. It then calls SendGameData, which finalizes the derived values before sending the recap
 * and deck events. Every handler writes into objects created by InitializeGameData, so
 * initialization must run before the first game event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TouchScript.Tags;
using Assets.Scripts;
using Assets.Scripts.Missions;
using Assets.Scripts.Quests;
using Assets.Scripts.DataHolders;
using Assets.Scripts.GameplayActions;
using Assets.Scripts.NetworkClasses;

namespace Assets.Scripts
{
    /// <summary>
    /// Gather data from the client game for server and tracking data purposes
    /// </summary>
    public class ClientGameDataGatherer : GameDataGatherer
    {
        // Data to gather
        private PvPRecapData _pvpRecapData;
        /// <summary>
        /// Deck payload; its CardsPlayed string is only built at finalize time from
        /// _cardsOccurrences.
        /// </summary>
        private DeckPlayedData _deckPlayedData;
        /// <summary>
        /// Created empty at initialization and not filled anywhere in this class; mission and quest
        /// events are sent directly instead.
        /// </summary>
        private List<QuestEndedData> _missionCompletedData;
        /// <summary>
        /// One entry per distinct card id in the local deck, holding how many copies the deck has
        /// and how many times the owner played that card.
        /// </summary>
        private List<CardOccurrence> _cardsOccurrences;
        /// <summary>
        /// Total owner attacks for the whole match; it is the divisor for the average attack range,
        /// so it must grow in step with the summed distances.
        /// </summary>
        private int _attackCount;
        /// <summary>
        /// Attacks within the current owner turn; reset at each owner turn end after updating the
        /// per-turn maximum.
        /// </summary>
        private int _turnAttackCount;
        /// <summary>
        /// Level reached in the player's class after the match, sent as the progression value.
        /// </summary>
        private int _levelProgression;
        /// <summary>
        /// Main currency gained in the match, copied from the game result.
        /// </summary>
        private int _currencyGain;

        /// <summary>
        /// ClientGameDataGatherer constructor
        /// </summary>
        /// <param name="nodeSession"></param>
        /// <param name="gameSession"></param>
        /// <param name="owner"></param>
        public ClientGameDataGatherer(NodeSession nodeSession, GameSession gameSession, ActorType owner) : base(nodeSession, gameSession, owner)
        {
        }

        /// <summary>
        /// Initialize game data
        /// </summary>
        protected override void InitializeGameData()
        {
            // The base initialization runs first so that any state it sets up exists before the
            // payloads below are built.
            base.InitializeGameData();

            // Both payloads share this id so the two events can be matched to the same game; a
            // fresh GUID is used only when the node session has no storage key.
            var gameGuid = !string.IsNullOrEmpty(_nodeSession.StorageKey) ? _nodeSession.StorageKey : Guid.NewGuid().ToString();

            var localDeck = DeckManager.Default.LocalPlayerDeck;

            // Recap payload for the match; its counters start at their defaults and are raised by
            // the event handlers below.
            _pvpRecapData = new PvPRecapData()
            {
                GameId = gameGuid,
                Season = Menu.ClientProfileSession.Season,
                gameVersion = "SoftLaunch",
                GameType = (int)Menu.CurrentGameMode,
                DeckId = localDeck.Id.ToString(),
                OpponentDeckId = _nodeSession.OpponentDeckId,
                OpponentType = _nodeSession.OpponentType,
                Class = (int)localDeck.Class
            };

            // Deck payload carrying the same game id, mode and deck id as the recap, plus the
            // player's user id.
            _deckPlayedData = new DeckPlayedData()
            {
                GameId = gameGuid,
                season = Menu.ClientProfileSession.Season,
                gameVersion = "SoftLaunch",
                GameType = (int)Menu.CurrentGameMode,
                DeckId = localDeck.Id.ToString(),
                PlayerId = Menu.ClientProfileSession.UserId
            };

            // initialize cardsOccurrences with deck lists
            _cardsOccurrences = new List<CardOccurrence>();
            // Counts copies per card id. For example, a deck holding card 12 twice and card 30
            // once ends with two entries: 12 with DeckOccurrence 2 and 30 with DeckOccurrence 1.
            foreach (var deckCard in localDeck.Cards.AllCards)
            {
                // Linear search, so a duplicate card id reuses the existing entry instead of
                // adding a second one.
                var card = _cardsOccurrences.Find(delegate(CardOccurrence occurrence) { return occurrence.CardId == deckCard.CardId; });
                if (card == null)
                {
                    card = new CardOccurrence { CardId = deckCard.CardId };
                    _cardsOccurrences.Add(card);
                }
                card.DeckOccurrence++;
            }

            // Reset so a reinitialized gatherer does not carry over a previous list.
            _missionCompletedData = new List<QuestEndedData>();
        }

        /// <summary>
        /// Send tracking event data
        /// </summary>
        private void SendGameData()
        {
            // Finalization must run right before sending, because it turns AvgAttRange from a
            // running sum into an average and builds the CardsPlayed string.
            FinalizeGameData();

            TrackingManager.SendEvent("custom.pvp.recap", _pvpRecapData);
            TrackingManager.SendEvent("custom.deck.played", _deckPlayedData);
        }
        
        /// <summary>
        /// Only positive variations are reported; a zero or negative amount sends nothing.
        /// </summary>
        private void SendCoinsVariationData(int coinVariation, CoinsVariationChangeReason changeReason)
        {
            if (coinVariation > 0)
            {
                TrackingCounters.Instance.SendCoinsVariationData(coinVariation, changeReason, "NA");
            }
        }

        /// <summary>
        /// Same positive-only rule as for coins; the remaining fixed arguments describe a non-card
        /// regular-rarity variation.
        /// </summary>
        private void SendCraftVariationData(int craftVariation, CraftVariationChangeReason changeReason)
        {
            if (craftVariation > 0)
            {
                TrackingCounters.Instance.SendCraftVariationData(craftVariation, changeReason, false, -1, CardAlternateRarity.Regular);
            }
        }

        /// <summary>
        /// The event id ends with the lowercased class name, so each class reports progression
        /// under its own id; _playerClass must already be set by GameEndedHandler.
        /// </summary>
        private void SendPlayerProgressionData()
        {
            var eventID = "player.progression." + _playerClass.ToString().ToLower();
            var standardData = new PlayerProgressionLevelStandardData(_levelProgression.ToString());
            var customData = new PlayerProgressionLevelCustomData();
            TrackingManager.SendEvent(eventID, standardData, customData);
        }

        /// <summary>
        /// Sends one quest-end event per completed mission id that has matching parameters in the
        /// profile; ids with no match are skipped silently.
        /// </summary>
        private void SendMissionEndedData()
        {
            if (_completedMissions != null)
            {
                foreach (var missionId in _completedMissions)
                {
                    // Guards against a missing profile, mission parameters or content list; if any
                    // is null no parameters are found and no event is sent for that mission.
                    var isTutoMissionCompleted = Menu.ClientProfileSession != null && Menu.ClientProfileSession.MissionParameters != null && Menu.ClientProfileSession.MissionParameters.Content != null;
                    var missionParams = isTutoMissionCompleted ? Menu.ClientProfileSession.MissionParameters.Content.FirstOrDefault(mission => mission.Id == missionId) : null;
                    if (missionParams != null)
                    {
                        var questEndedData = new QuestEndedData
                        {
                            QuestType = "mission",
                            EndReason = "completed",
                            QuestId = missionId,
                            QuestAge = NetworkClasses.TrackingCounterSecuredData.SecureData.GetMissionCompletionDurationFor(missionId)
                        };
                        // Item-like rewards report their value id, while coin and slime rewards
                        // report their amount; any other type keeps "NA".
                        var reward = missionParams.Reward;
                        questEndedData.RewardType = reward.Type.ToString();
                        questEndedData.PreciseReward = "NA";
                        // Unlike the daily quest path, mission rewards send no coin or craft
                        // variation events here.
                        switch (reward.Type)
                        {
                            case RewardType.Card:
                            case RewardType.FoilCard:
                            case RewardType.CardPack:
                            case RewardType.Costume:
                            case RewardType.Fury:
                                questEndedData.PreciseReward = reward.ValueId.ToString();
                                break;
                            case RewardType.GoldCoin:
                                questEndedData.PreciseReward = reward.Amount.ToString();
                                break;
                            case RewardType.MoonSlime:
                                questEndedData.PreciseReward = reward.Amount.ToString();
                                break;
							default:
								break;
                        }
                        TrackingManager.SendEvent("custom.quest.end", questEndedData);
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the current daily quest by its task id and sends one quest-end event for it;
        /// nothing is sent if no quest parameters match.
        /// </summary>
        private void SendQuestEndedData()
        {
            var questId = Menu.QuestManager.GetCurrentQuestId();
            var quest =
                Menu.ClientProfileSession.QuestParameters.Content.FirstOrDefault(
                    delegate(QuestParameters questParams) { return questParams.TaskId == questId; });

            if (quest != null)
            {
                var questEndedData = new QuestEndedData
                {
                    QuestType = "daily",
                    EndReason = "completed",
                    QuestId = questId,
                    QuestAge = Menu.ClientProfileSession.Profile.NumberOfCompletedQuestDays
                };

                // Each reward that passes the VIP filter overwrites RewardType and PreciseReward,
                // so the single event sent after the loop carries the last matching reward. Coin
                // and slime variations are still sent for every matching reward.
                var rewardList = quest.RewardList;
                foreach (var reward in rewardList)
                {
                    // VIP-only rewards are skipped for non-VIP players, and regular rewards are
                    // skipped for VIP players, so each player reports only their own reward track.
                    if (reward.IsVipReward && !Menu.ClientProfileSession.Profile.IsVIP)
                    {
                        continue;
                    }
                    if (!reward.IsVipReward && Menu.ClientProfileSession.Profile.IsVIP)
                    {
                        continue;
                    }
                    questEndedData.RewardType = reward.Type.ToString();
                    questEndedData.PreciseReward = "NA";

                    switch (reward.Type)
                    {
                        case RewardType.Card:
                        case RewardType.FoilCard:
                        case RewardType.CardPack:
                        case RewardType.Costume:
                        case RewardType.Fury:
                            questEndedData.PreciseReward = reward.ValueId.ToString();
                            break;
                        case RewardType.GoldCoin:
                            questEndedData.PreciseReward = reward.Amount.ToString();
                            SendCoinsVariationData(reward.Amount, CoinsVariationChangeReason.QuestReward);
                            break;
                        case RewardType.MoonSlime:
                            questEndedData.PreciseReward = reward.Amount.ToString();
                            SendCraftVariationData(reward.Amount, CraftVariationChangeReason.QuestReward);
                            break;
						default:
							break;
                    }
                }
                TrackingManager.SendEvent("custom.quest.end", questEndedData);
            }
        }

        /// <summary>
        /// Register to GameSession events
        /// </summary>
        protected override void RegisterToGameSessionEvents()
        {
            // The base registrations run first, then the client-only handlers are added.
            base.RegisterToGameSessionEvents();
            _gameSession.RegisterStatusChangedHandler(StatusChangedHandler);
            _gameSession.RegisterAttackStartedHandler(AttackStartedHandler);
            _gameSession.RegisterCardPlayedHandler(CardPlayedHandler);
            _gameSession.RegisterArmorUpdated(ArmorUpdatedHandler);
            _gameSession.RegisterPlayerTurnEndedHandler(PlayerTurnEndedHandler);
            _gameSession.RegisterCharacterHealed(CharacterHealedHandler);
            _gameSession.RegisterDamageBlocked(DamageBlockedHandler);
            _gameSession.RegisterGuardStatusModifiedHandler(GuardStatusModifiedHandler);
            _gameSession.RegisterCardStatusChangedHandler(CardStatusChangedHandler);
        }

        /// <summary>
        /// Unregister from GameSession events
        /// </summary>
        protected override void UnRegisterToGameSessionEvents()
        {
            // Removes the same nine handlers added in RegisterToGameSessionEvents, before the base
            // unregisters its own, which mirrors the registration order.
            _gameSession.UnregisterStatusChangedHandler(StatusChangedHandler);
            _gameSession.UnregisterAttackStartedHandler(AttackStartedHandler);
            _gameSession.UnregisterCardPlayedHandler(CardPlayedHandler);
            _gameSession.UnregisterArmorUpdated(ArmorUpdatedHandler);
            _gameSession.UnregisterPlayerTurnEndedHandler(PlayerTurnEndedHandler);
            _gameSession.UnregisterCharacterHealed(CharacterHealedHandler);
            _gameSession.UnregisterDamageBlocked(DamageBlockedHandler);
            _gameSession.UnregisterGuardStatusModifiedHandler(GuardStatusModifiedHandler);
            _gameSession.UnregisterCardStatusChangedHandler(CardStatusChangedHandler);

            base.UnRegisterToGameSessionEvents();
        }

        /// <summary>
        /// Handle GameStarted event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">GameStarted event arguments</param>
        protected override void GameStartedHandler(object sender, GameStartedArgs e)
        {
            // Both payloads get the same first-player flag, derived from whether the owner is the
            // starting player.
            base.GameStartedHandler(sender, e);

            var hasPlayFirst = _owner == e.StartingPlayer;
            _pvpRecapData.HasPlayedFirst = hasPlayFirst;
            _deckPlayedData.HasPlayedFirst = hasPlayFirst;
        }

        /// <summary>
        /// Handle GameEnded event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">GameEnded event arguments</param>
        protected override void GameEndedHandler(object sender, GameEndedArgs e)
        {
            // Only GameResult.Win counts as a victory; every other result is sent as not winning.
            var isVictory = e.GameResultInfos.Result == GameResult.Win;
            _pvpRecapData.IsWinner = isVictory;
            // Rank and Elo are taken from the before-game infos, so the recap shows the values the
            // player had entering the match.
            _pvpRecapData.Rank = e.GameResultInfos.BeforeGameInfos.Rank;
            _pvpRecapData.Elo = e.GameResultInfos.BeforeGameInfos.Elo;
            _pvpRecapData.HitPointsLeft = _gameSession.GetCharacterLife(_owner);
            _pvpRecapData.EndTurnNb = _gameSession.GetTotalTurnCount();
            _pvpRecapData.Fury = _gameSession.GetAssociatedFuryCardIndex(_owner);
            // Duration is rounded up, so 12.1 becomes 13.
            _pvpRecapData.GameLength = (int)Math.Ceiling(_gameSession.GetGameDuration());
            _pvpRecapData.EndReason = (int)e.GameResultInfos.Cause;
            _deckPlayedData.IsWinner = isVictory;
            _currencyGain = e.GameResultInfos.CurrencyMainGain;
            // _playerClass must be set before the level lookup and before
            // SendPlayerProgressionData, which both read it.
            _playerClass = _gameSession.GetCharacterClass(_gameSession.Owner);
            // The after-game level array is indexed by the class enum value.
            _levelProgression = e.GameResultInfos.AfterGameXpInfos.Level[(int)_playerClass];

            if (e.GameResultInfos.HasLevelProgressedFirstTime)
            {
                SendPlayerProgressionData();
            }

            // Daily quest completion is reported only when a match in daily quest mode is won.
            if (Menu.CurrentGameMode == GameMode.DailyQuest && isVictory)
            {
                SendQuestEndedData();
            }

            SendMissionEndedData();

            // The match reward is reported as a coin variation, which the positive-only rule in
            // SendCoinsVariationData skips when nothing was gained.
            SendCoinsVariationData(e.GameResultInfos.CurrencyMainGain, CoinsVariationChangeReason.MatchReward);

            // A value of -1 skips this block; otherwise each reward in the level-up holder is
            // reported under its own type, and types not listed below send nothing.
            if (e.GameResultInfos.LevelUpRewardId != -1)
            {
                var rewardList = RewardManager.GetRewardListParametersFromHolderId(e.GameResultInfos.LevelUpRewardId);
                foreach (var rewardParam in rewardList)
                {
                    switch (rewardParam.Type)
                    {
                        case RewardType.GoldCoin:
                            SendCoinsVariationData(rewardParam.Amount, CoinsVariationChangeReason.LevelUpReward);
                            break;
                        case RewardType.MoonSlime:
                            SendCraftVariationData(rewardParam.Amount, CraftVariationChangeReason.LevelUpReward);
                            break;

                        case RewardType.Card:
                            // A foil flag maps the card to foil rarity, otherwise it is regular;
                            // the amount is sent as the number of copies.
                            var cardRarity = rewardParam.IsFoilCard ? CardAlternateRarity.Foil : CardAlternateRarity.Regular;
                            TrackingCounters.Instance.SendCollectionVariationData(rewardParam.ValueId, CollectionVariationChangeReason.LevelUpReward, cardRarity, rewardParam.Amount);
                            break;
                    }
                }
            }

            // A rank change between before and after infos triggers one extra player recap event.
            if (e.GameResultInfos.BeforeGameInfos.Rank != e.GameResultInfos.AfterGameInfos.Rank)
            {
                TrackingCounters.Instance.SendPlayerRecapEvent();
            }

            // The base handler runs after all result fields are filled, and the final send comes
            // last so the finalized payloads include everything set above.
            base.GameEndedHandler(sender, e);
            SendGameData();
        }


        /// <summary>
        /// Handle FuryUnleashed event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">FuryUnleashed event arguments</param>
        protected override void FuryUnleashedHandler(object sender, FuryUnleashedArgs e)
        {
            // Base handling runs for every actor; only the owner's fury count is raised here.
            base.FuryUnleashedHandler(sender, e);

            if (e.EventActor != _owner)
            {
                return;
            }

            _pvpRecapData.FuryNb++;
        }

        /// <summary>
        /// Handle AttackStarted event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">AttackStarted event arguments</param>
        private void AttackStartedHandler(object sender, AttackStartedArgs e)
        {
            if (e.EventActor != _owner)
            {
                return;
            }

            // All four updates must stay together: AvgAttRange holds the summed distances until
            // ComputeAverageAttackDistance divides it by _attackCount.
            _attackCount++;
            _turnAttackCount++;
            _pvpRecapData.AvgAttRange += _gameSession.GetDistanceBetweenPlayers();
            _pvpRecapData.AttNb++;
        }

        /// <summary>
        /// Handle StatusChanged event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">StatusChanged event arguments</param>
        private void StatusChangedHandler(object sender, StatusChangedArgs e)
        {
            if (e.EventActor != _owner)
            {
                return;
            }

            // Only these three statuses are counted; any other new status is ignored.
            switch (e.NewStatus)
            {
                case CharacterStatus.Confused:
                    _pvpRecapData.Confused++;
                    break;
                case CharacterStatus.Poisoned:
                    _pvpRecapData.Poisoned++;
                    break;
                case CharacterStatus.Moonsicked:
                    _pvpRecapData.Moonsicked++;
                    break;
            }
        }

        /// <summary>
        /// Handle CardPlayed event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">CardPlayed event arguments</param>
        private void CardPlayedHandler(object sender, CardPlayedArgs e)
        {
            if (e.EventActor != _owner)
            {
                return;
            }

            // Every owner play is counted, even for cards whose id has no entry in
            // _cardsOccurrences.
            _pvpRecapData.CardPlayedNb++;

            // Matches the played card's database id against the deck ids; cards not in the
            // starting deck list are not tracked per card.
            var card = _cardsOccurrences.Find(delegate(CardOccurrence occurrence) { return occurrence.CardId == e.Card.DatabaseId; });
            if (card != null)
            {
                card.PlayedOccurrence++;
            }
        }

        /// <summary>
        /// Handle CardStatusChanged event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">CardStatusChanged event arguments</param>
        private void CardStatusChangedHandler(object sender, CardStatusChangedArgs e)
        {
            // Ownership is read from the card rather than from an event actor, so this counts
            // curses and freezes on the owner's cards.
            if (e.Card.OwnerPlayer != _owner)
            {
                return;
            }

            switch (e.Status)
            {
                case CardStatus.Cursed:
                    _pvpRecapData.Cursed++;
                    break;
                case CardStatus.Frozen:
                    _pvpRecapData.Frozen++;
                    break;
            }
        }

        /// <summary>
        /// Handle MovesConsumed event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">MovesConsumed event arguments</param>
        protected override void MovesConsumedHandler(object sender, MovesConsumedArgs e)
        {
            base.MovesConsumedHandler(sender, e);

            if (e.EventActor != _owner)
            {
                return;
            }

            // Adds the full consumed amount, so spending 3 moves in one event adds 3.
            _pvpRecapData.TotalNbOfMoves += e.Amount;
        }

        /// <summary>
        /// Handle ArmorUpdated event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">ArmorUpdated event arguments</param>
        private void ArmorUpdatedHandler(object sender, ArmorUpdatedArgs e)
        {
            if (e.EventActor != _owner)
            {
                return;
            }

            // The sign of the amount selects the counter: for example +4 adds 4 to ArmorGain,
            // while -3 adds 3 to Mitigation. Zero changes neither.
            if (e.Amount > 0)
            {
                _pvpRecapData.ArmorGain += e.Amount;
            }

            if (e.Amount < 0)
            {
                var mitigation = -e.Amount;
                _pvpRecapData.Mitigation += mitigation;
            }
        }

        /// <summary>
        /// Handle PlayerTurnEnded event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">PlayerTurnEnded event arguments</param>
        private void PlayerTurnEndedHandler(object sender, PlayerTurnEndedArgs e)
        {
            if (e.EventActor != _owner)
            {
                return;
            }

            // Moves still left when the owner's turn ends are added as unspent moves.
            var currentPlayerMoves = _gameSession.GetCharacterRemainingMoves(_owner);
            _pvpRecapData.TotNbUnspentMoves += currentPlayerMoves;

            // Keeps the highest attack count of any owner turn: turns with 2, 4 and 1 attacks
            // leave MaxAttNb at 4.
            if (_turnAttackCount > _pvpRecapData.MaxAttNb)
            {
                _pvpRecapData.MaxAttNb = _turnAttackCount;
            }
            // Resetting after the comparison starts the next turn from zero.
            _turnAttackCount = 0;
        }

        /// <summary>
        /// Handle CharacterHealed event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">CharacterHealedArgs event arguments</param>
        private void CharacterHealedHandler(object sender, CharacterHealedArgs e)
        {
            if (e.EventActor != _owner)
            {
                return;
            }

            _pvpRecapData.TotHeal += e.Amount;
        }

        /// <summary>
        /// Handle DamageBlocked event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">DamageBlocked event arguments</param>
        private void DamageBlockedHandler(object sender, DamageBlockedArgs e)
        {
            if (e.EventActor != _owner)
            {
                return;
            }

            // Each blocked-damage event for the owner counts as one nullified attack, whatever the
            // amount.
            _pvpRecapData.TotalNbOfAttNullified++;
        }

        /// <summary>
        /// Handle GuardStatusModified event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">GuardStatusModified event arguments</param>
        private void GuardStatusModifiedHandler(object sender, GuardModifiedArgs e)
        {
            if (e.EventActor != _owner)
            {
                return;
            }

            switch (e.ChangeType)
            {
                // Each guard activation counts once; a broken guard counts only when it was broken
                // from behind, as a backstab.
                case GuardChangeType.Activated:
                    _pvpRecapData.TotalNbOfGuard++;
                    break;
                case GuardChangeType.Broken:
                    if (e.BrokenFromBehind)
                    {
                        _pvpRecapData.BackstabNb++;
                    }
                    break;
            }
        }

        /// <summary>
        /// Finalize game data
        /// </summary>
        private void FinalizeGameData()
        {
            // Both steps change payload fields in place, so this must run only once per match,
            // just before sending.
            ComputeAverageAttackDistance();
            ProcessCardsPlayed();
        }

        /// <summary>
        /// Compute average attack distance
        /// </summary>
        private void ComputeAverageAttackDistance()
        {
            var numOfAttacks = _attackCount;
            var totalAttacksDistance = _pvpRecapData.AvgAttRange;
            // Divides the summed distance by the attack count and yields 0 when the sum is not
            // positive. For example, distances 2, 3 and 3 give 8 / 3 = 2.67, which is rounded to
            // 2.7 below.
            var averageDistance = totalAttacksDistance > 0 ? totalAttacksDistance / numOfAttacks : 0;
            averageDistance = (float)Math.Round(averageDistance, 1);
            _pvpRecapData.AvgAttRange = averageDistance;
        }

        /// <summary>
        /// Transforms the cards played and the card occurrences in a string using the Json format
        /// </summary>
        private void ProcessCardsPlayed()
        {
            // Builds a JSON array by hand with one object per deck card, holding its id and its
            // played count, in deck order. For example: [{"Id":12,"Nb":1},{"Id":30,"Nb":0}].
            _deckPlayedData.CardsPlayed = "[";
            // The last entry is compared by reference so that no comma follows the final object.
            var lastCard = _cardsOccurrences.Last();
            foreach (var card in _cardsOccurrences)
            {
                _deckPlayedData.CardsPlayed += "{";
                _deckPlayedData.CardsPlayed += "\"Id\":";
                _deckPlayedData.CardsPlayed += card.CardId;
                _deckPlayedData.CardsPlayed += ",\"Nb\":";
                _deckPlayedData.CardsPlayed += card.PlayedOccurrence;
                _deckPlayedData.CardsPlayed += "}";

                if (card != lastCard)
                {
                    _deckPlayedData.CardsPlayed += ",";
                }
            }
            _deckPlayedData.CardsPlayed += "]";
        }
    }
}
