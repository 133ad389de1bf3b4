/*
 * Defines the event-argument types that the UI manager queues as graphic events, plus the helpers
 * that read the game session and drive the rabbid characters. The argument classes all derive from
 * UIEventArgs, so handlers can read the acting player and cast Args back to the specific type. An
 * idle timer plays waiting animations on both rabbids as time passes since the last action.
 * Restarting the timer stops those animations, and stopping it turns the check off. The sound and
 * log helpers finish their graphic event at once, so the event queue never waits on them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.DebugClasses;
using Assets.Scripts.GameplayActions;
using Assets.Scripts.GraphicEvents;
using Assets.Scripts.Localization;
using Assets.Scripts.Mono.Common;
using Assets.Scripts.NetworkClasses;
using Assets.Scripts.Mono.Social;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;


namespace Assets.Scripts.Mono.Session
{
    public partial class UIManager : MonoBehaviour
    {
        /// <summary>
        /// Base for every UI argument type; it only sets EventActor so that handlers such as
        /// GetRabbid can resolve which character an event belongs to.
        /// </summary>
        private class UIEventArgs : GameplayEventArgs
        {
            public UIEventArgs(ActorType eventActor)
            {
                EventActor = eventActor;
            }
        }

        private class UIPlayerInfosEventArgs : UIEventArgs
        {
            public UIPlayerInfosEventArgs(ActorType eventActor) : base(eventActor)
            {
            }

            public int MovesCount { get; set; }
            public int CurrentEnergy { get; set; }
            public int EnergySlots { get; set; }
        }

        private class UIActivateCharacterEventArgs : UIEventArgs
        {
            public bool RabbidActiveState { get; set; }

            public UIActivateCharacterEventArgs(ActorType eventActor) : base(eventActor)
            {
            }
        }

        private class UIMulliganArgs : UIEventArgs
        {
            public UIMulliganArgs(ActorType eventActor, bool waitForAnimEnd) : base(eventActor)
            {
                WaitForAnimEnd = waitForAnimEnd;
            }

            public bool WaitForAnimEnd { get; private set; }
        }

        /// <summary>
        /// Describes one attack for the hit visuals; distance, damage size and damage type together
        /// decide contact, camera zoom and attack-animation choices.
        /// </summary>
        private class UIHitArgs : UIEventArgs
        {
            public UIHitArgs(ActorType eventActor) : base(eventActor)
            {
            }

            public AttackFlags Flags { get; set; }
            public VisualDamageType DamageType { get; set; }
            public int Damages { get; set; }
            public bool HighDamages { get; set; }
            public int DistanceBetweenCharacters { get; set; }

            public bool ArePlayersInContact
            {
                // True only at a distance of exactly 1, so the two characters count as adjacent.
                get { return DistanceBetweenCharacters == 1; }
            }

            public bool PerformCameraZoom
            {
                // Zoom needs both high damage and a distance under 7; for example, high damage at
                // distance 6 zooms, but at distance 7 it does not.
                get { return HighDamages && DistanceBetweenCharacters < 7; }
            }

            public bool CanGenerateSpecificAttackAnim
            {
                // Injury and Shield damage types are excluded here, and every other type may have
                // its own attack animation.
                get { return DamageType != VisualDamageType.Injury && DamageType != VisualDamageType.Shield; }
            }
        }

        /// <summary>
        /// Extends the hit description with what the defender sees: whether the hit was blocked and
        /// how much health is left.
        /// </summary>
        private class UIDamageArgs : UIHitArgs
        {
            public UIDamageArgs(ActorType eventActor) : base(eventActor)
            {
            }

            public bool HasBlocked { get; set; }
            public int RemainingHealth { get; set; }
        }

        private class UIEnergyArgs : UIEventArgs
        {
            public UIEnergyArgs(ActorType eventActor, int energySlots, int currentEnergy) : base(eventActor)
            {
                EnergySlots = energySlots;
                CurrentEnergy = currentEnergy;
            }

            public int EnergySlots { get; private set; }
            public int CurrentEnergy { get; private set; }
        }

        private class UIFuryArgs : UIEventArgs
        {
            public UIFuryArgs(ActorType eventActor, bool furyUnleashable) : base(eventActor)
            {
                FuryUnleashable = furyUnleashable;
            }

            public bool FuryUnleashable { get; private set; }
        }

        private class UIStatsFxArgs : UIEventArgs
        {
            public UIStatsFxArgs(ActorType eventActor, ERabbidStatFx stat, int amount) : base(eventActor)
            {
                RabbidStat = stat;
                Amount = amount;
            }

            public ERabbidStatFx RabbidStat { get; private set; }
            public int Amount { get; private set; }
        }

        private class UICardsInPileArgs : UIEventArgs
        {
            public UICardsInPileArgs(ActorType eventActor, CardPileType pile, int count) : base(eventActor)
            {
                Pile = pile;
                Count = count;
            }

            public CardPileType Pile { get; private set; }
            public int Count { get; private set; }
        }

        private class UICardArgs : UIEventArgs
        {
            public UICardArgs(ActorType eventActor, Card logicCard) : base(eventActor)
            {
                LogicCard = logicCard;
            }

            public Card LogicCard { get; private set; }
        }

        private class UISlotCardArgs : UICardArgs
        {
            public UISlotCardArgs(ActorType eventActor, Card logicCard, SlotType slotType) : base(eventActor, logicCard)
            {
                Slot = slotType;
            }

            public SlotType Slot { get; private set; }
        }

        /// <summary>
        /// Holds one card per slot in a fixed three-entry array indexed by the SlotType value, so
        /// only slot types that cast to 0, 1 or 2 fit. Any other value throws
        /// IndexOutOfRangeException.
        /// </summary>
        private class UISlotCardsArgs : UIEventArgs
        {
            private readonly Card[] _cards;

            public UISlotCardsArgs(ActorType eventActor) : base(eventActor)
            {
                // Entries for slots that receive no card stay null, so readers of Cards or GetCard
                // must handle empty slots.
                _cards = new Card[3];
            }

            public Card[] Cards
            {
                get { return _cards; }
            }

            public Card GetCard(SlotType slotType)
            {
                return _cards[(int) slotType];
            }

            public void AddCard(Card card, SlotType slotType)
            {
                _cards[(int) slotType] = card;
            }
        }

        private class UILogArgs : UIEventArgs
        {
            public UILogArgs(ActorType eventActor, string message) : base(eventActor)
            {
                Msg = message;
            }

            public string Msg { get; private set; }
        }

        /// <summary>
        /// Per-player display state kept by the UI manager; _playersInfo holds Player1 at index 0
        /// and the other player at index 1.
        /// </summary>
        private class UIPlayerInfo
        {
            public UIPlayerInfo()
            {
                HasPerformedMulligan = false;
                IsConnected = true;
                // A threshold of 1 means any hit of at least 1 damage counts as high by default.
                HighDamageThreshold = 1;
                FavoriteWeapon = VisualDamageType.None;
            }

            public bool HasPerformedMulligan { get; set; }
            public bool IsConnected { get; set; }
            public int HighDamageThreshold { get; set; }
            public VisualDamageType FavoriteWeapon { get; set; }

            /// <summary>
            /// Both conditions must hold. With the defaults (threshold 1, favorite None), a hit of
            /// 3 damage of any type returns true, while a hit of 0 damage returns false.
            /// </summary>
            public bool CanPerformAttackHigh(int damages, VisualDamageType damageType)
            {
                return damages >= HighDamageThreshold && IsFavoriteWeapon(damageType);
            }

            public bool IsFavoriteWeapon(VisualDamageType damageType)
            {
                // None acts as a wildcard: while no favorite is set, every damage type counts as
                // the favorite.
                return damageType == FavoriteWeapon || FavoriteWeapon == VisualDamageType.None;
            }
        }

        /// <summary>
        /// Names the stages of the end-of-game presentation, from the end-game zoom through the
        /// reward panels to the end itself.
        /// </summary>
        private enum EEndSequenceStep
        {
            Start,
            ZoomForEndGame,
            GameResultPanel,
            XpAndLevelProgression,
            LevelReward,
            AchievementReward,
            QuestReward,
            CharacterUnlocking,
            ClosePanel,
            EndGame
        }

        /// <summary>
        /// Called repeatedly to escalate the idle animations. It finds the highest threshold index
        /// that the elapsed time has passed and plays a waiting animation when that index changes.
        /// </summary>
        private void UpdateLastActionCheck()
        {
            if (!ShouldCheckForWaitingAnimations)
            {
                return;
            }

            int count = _waitingThresholds.Length;
            // Once the last threshold has been reached, there is nothing left to escalate. An
            // empty threshold array also returns here, because -1 equals count - 1.
            if (_currentLastActionThreshold == count - 1)
            {
                return;
            }

            float timeDiff = Time.time - _lastActionTime;
            int threshold = -1;
            // The loop stops at the first threshold above the elapsed time, so it reads the array
            // as ascending. For example, with thresholds {5, 10, 20} and 12 seconds idle,
            // threshold becomes 1.
            for (int i = 0; i < count; ++i)
            {
                if (timeDiff < _waitingThresholds[i])
                {
                    break;
                }

                threshold = i;
            }

            if (threshold >= 0 && threshold != _currentLastActionThreshold)
            {
                // Only the last threshold triggers the heavy variant. Both characters are animated
                // together, and the index is stored so the same level is not replayed on later
                // checks.
                bool heavyWaiting = threshold == count - 1;
                GetRabbid(_owner).PlayWaitingAnimation(heavyWaiting);
                GetRabbid(_opponent).PlayWaitingAnimation(heavyWaiting);
                _currentLastActionThreshold = threshold;
            }
        }

        /// <summary>
        /// A time of -1 disables the idle check, because ShouldCheckForWaitingAnimations requires a
        /// non-negative time.
        /// </summary>
        private void StopLastActionTimer()
        {
            ResetLastActionTimer(-1);
        }

        private void RestartLastActionTimer()
        {
            ResetLastActionTimer(Time.time);
        }

        /// <summary>
        /// Waiting animations are stopped only if some threshold was already reached. Resetting the
        /// index to -1 lets escalation start over from the first threshold.
        /// </summary>
        private void ResetLastActionTimer(float time)
        {
            SetLastActionTime(time);
            if (_currentLastActionThreshold >= 0)
            {
                GetRabbid(_owner).StopWaitingAnimation();
                GetRabbid(_opponent).StopWaitingAnimation();
            }

            _currentLastActionThreshold = -1;
        }

        private void SetLastActionTime(float time)
        {
            _lastActionTime = time;
        }

        private bool ShouldCheckForWaitingAnimations
        {
            // Checks are skipped while the timer is stopped, when no thresholds are configured,
            // and in tutorial games.
            get { return _lastActionTime >= 0 && _waitingThresholds != null && !Menu.IsTutorialGame(); }
        }

        private void ShowProfilesWidgets()
        {
            RabbidCharacter owner = GetRabbid(_owner);
            RabbidCharacter opponent = GetRabbid(_opponent);
            _sessionHUD.ShowProfilesWidgets(owner.GetCurrentStatus(), opponent.GetCurrentStatus());
        }

        /// <summary>
        /// Each of these sound helpers plays its sound on the relevant rabbid and marks the graphic
        /// event done straight away, without waiting for the sound to finish.
        /// </summary>
        private void PlayRabbidsGameReadyEvent(GraphicEvent graphicEvent)
        {
            SoundManager.Instance.PlaySound(GameSound.GameSessionRabbidsGameReady, GetRabbid(_owner).gameObject);
            graphicEvent.OnEventDone();
        }

        private void PlayTurnSoundEvent(GraphicEvent graphicEvent)
        {
            SoundManager.Instance.PlaySound(GameSound.GameSessionRabbidsNewTurn,
                GetRabbid(graphicEvent.Args.EventActor).gameObject);
            graphicEvent.OnEventDone();
        }

        private void PlayTeleportOutSound(GraphicEvent graphicEvent)
        {
            SoundManager.Instance.PlaySound(GameSound.GameSessionRabbidsTeleportOutFX,
                GetRabbid(graphicEvent.Args.EventActor).gameObject);
            graphicEvent.OnEventDone();
        }

        private void PlayTeleportInSound(GraphicEvent graphicEvent)
        {
            SoundManager.Instance.PlaySound(GameSound.GameSessionRabbidsTeleportInFX,
                GetRabbid(graphicEvent.Args.EventActor).gameObject);
            graphicEvent.OnEventDone();
        }

        private RabbidCharacter GetRabbid(ActorType player)
        {
            // Any actor other than Player1, including Unknown, resolves to _player2.
            return player == ActorType.Player1 ? _player1 : _player2;
        }

        private UIPlayerInfo OwnerInfo
        {
            get { return GetPlayerInfo(_owner); }
        }

        private UIPlayerInfo OpponentInfo
        {
            get { return GetPlayerInfo(_opponent); }
        }

        private UIPlayerInfo GetPlayerInfo(ActorType player)
        {
            // The same Player1-or-else mapping as GetRabbid: index 0 for Player1, index 1 for
            // every other actor.
            int index = player == ActorType.Player1 ? 0 : 1;
            return _playersInfo[index];
        }

        /// <summary>
        /// Snapshots the player's slotted cards from the session into a new args object. Each card
        /// is stored as the result of Clone(), not as the card object held by the slot, and empty
        /// slots are left null.
        /// </summary>
        private UISlotCardsArgs ComputeUiSlotCardsArgs(ActorType player)
        {
            UISlotCardsArgs uiSlotCardsArgs = new UISlotCardsArgs(player);

            IEnumerable<Slot> playerSlots = _gameSession.GetSlots(player);
            foreach (Slot playerSlot in playerSlots)
            {
                if (playerSlot.Card != null)
                {
                    uiSlotCardsArgs.AddCard((Card) playerSlot.Card.Clone(), playerSlot.Type);
                }
            }

            return uiSlotCardsArgs;
        }

        private bool IsPlaying(ActorType player)
        {
            return _playingActor == player;
        }

        private bool CanMove(ActorType player)
        {
            // Requires both that it is this player's turn and that the session reports at least
            // one remaining move.
            return IsPlaying(player) && _gameSession.GetCharacterRemainingMoves(player) > 0;
        }

        /// <summary>
        /// Compares the character's displayed position with the session's logical position, to
        /// detect visuals that have fallen behind the game state.
        /// </summary>
        private bool IsPositionSync(ActorType player)
        {
            int actualCharacterPosition = _gameSession.GetCharacterPosition(player);
            RabbidCharacter character = GetRabbid(player);
            return character.CurrentPosition == actualCharacterPosition;
        }

        private bool ShouldPerformCameraZoom(UIHitArgs hitArgs)
        {
            // _forceZoomCameraOnHit zooms on every hit, whatever the damage or distance.
            return hitArgs.PerformCameraZoom || _forceZoomCameraOnHit;
        }

        private bool HaveBothPlayersPerformedMulligan()
        {
            return OwnerInfo.HasPerformedMulligan && OpponentInfo.HasPerformedMulligan;
        }

        private bool HasWon
        {
            get {
                // With no result info yet, this reports false rather than failing.
                return _gameResultInfos != null
                    && _gameResultInfos.Result == GameResult.Win;
            }
        }

        private float GetClampedRemainingTimeBank(ActorType player)
        {
            // Negative time-bank values are reported as 0, so callers never see a negative time.
            return Math.Max(_gameSession.GetRemainingTimeBank(player), 0f);
        }

        private void SocialInvitationSentHandler(string friendName)
        {
            var message = string.Format(Strings.Get(StringID.SOCIAL_DESC_INVITE_SENT), friendName);
            GenericPopup.OpenPopup(Strings.Get(StringID.SOCIAL_TITLE_FRIEND), message, EPopupType.Alert);
        }

        /// <summary>
        /// Only the unknown-gamertag error code gets its own message; every other code falls back
        /// to the generic invite-failure text.
        /// </summary>
        private void SocialInvitationSentErrorHandler(string friendName, int errorCode)
        {
            var msgType = StringID.MESSAGE_ERR_DESC_INVITE_FAIL;
            if(errorCode == (int)NOSEC.UNKNOWN_GAMERTAG)
            {
                msgType = StringID.MESSAGE_ERR_DESC_UNKNOWN_GAMERTAG;
            }
            var message = Strings.GetFormat(msgType, friendName);
            GenericPopup.OpenPopup(Strings.Get(StringID.SOCIAL_TITLE_FRIEND), message, EPopupType.Alert);
        }

        private void SocialRemoveFriendHandler(string friendName, string friendId)
        {
            var message = Strings.GetFormat(StringID.MESSAGE_DESC_FRIEND_REMOVE, friendName);

            // Removal happens only if the player confirms. The lambda captures friendId so that
            // the confirm button acts on this friend.
            var popup = GenericPopup.OpenPopup(Strings.Get(StringID.SOCIAL_TITLE_FRIEND), message, EPopupType.Confirm);
            popup.SetDismissText(Strings.Get(StringID.GENERAL_BTN_NO));
            popup.SetConfirmAction(() => SocialRemoveFriendConfirmHandler(friendId), Strings.Get(StringID.GENERAL_BTN_YES));
        }

        private void SocialRemoveFriendConfirmHandler(string friendId)
        {
            _socialUi.RemoveFriend(friendId);
        }

        public void DisplayDebugUI()
        {
            if (_debugUI != null)
            {
                _debugUI.Display();
            }
        }

        /// <summary>
        /// Logging through the graphic event queue makes the message appear in order with the
        /// visuals queued before it, not when the game logic runs.
        /// </summary>
        private void LogWithGraphicEvents(string msg, ActorType eventActor)
        {
            _graphicEventManager.QueueGraphicEvent(Log, new UILogArgs(eventActor, msg));
        }

        private void Log(GraphicEvent graphicEvent)
        {
            // OnEventDone is called even when Args is not a UILogArgs, so the queue keeps moving.
            var args = graphicEvent.Args as UILogArgs;
            if (args != null)
            {
                Log(args.Msg, args.EventActor);
            }

            graphicEvent.OnEventDone();
        }

        private void Log(string msg)
        {
            Log(msg, ActorType.Unknown);
        }

        /// <summary>
        /// Prefixes the actor name unless the actor is Unknown. For example, Player1 with "hit"
        /// logs "[UIManager] Player1 - hit".
        /// </summary>
        private void Log(string msg, ActorType player)
        {
            if (player != ActorType.Unknown)
            {
                msg = string.Format("{0} - {1}", player.ToString(), msg);
            }

            Logger.Log(string.Format("[UIManager] {0}", msg));
        }
    }
}
