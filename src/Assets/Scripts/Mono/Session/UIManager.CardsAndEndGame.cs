/*
 * Runs the session UI's reactions to queued graphic events for hand cards, opponent cards, slot
 * statuses, energy and turn changes, and then drives the end-of-game sequence. Each event handler
 * either calls OnEventDone itself or passes the GraphicEvent to the session-card, card or FX code
 * it starts. End of game is a small state machine: InitiateEndGame resets _endSequenceStep, and
 * GoToNextEndSequenceStep advances it and runs that step. Each step either skips straight to the
 * next step or registers GoToNextEndSequenceStep as a HUD callback. The chain finishes in
 * InvokeEndGameEvent, which, for a game that never started, tears the session down through a
 * coroutine and loads the "Menu" scene.
 */
using System.ComponentModel.Design;
using Assets.Scripts.DataHolders;
using Assets.Scripts.EventsHandlers;
using Assets.Scripts.GraphicEvents;
using Assets.Scripts.Localization;
using Assets.Scripts.Missions;
using Assets.Scripts.NetworkClasses;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Mono.Common;
using TouchScript;

namespace Assets.Scripts.Mono.Session
{
	public partial class UIManager : MonoBehaviour
	{
		//==========================================================================================
		// Event methods
		//==========================================================================================

		private void ShowDiscardedHandCard(GraphicEvent graphicEvent)
		{
			// The as cast gives null for any other args type, and then the event is completed at
			// once with no animation.
			var args = graphicEvent.Args as CardDiscardedArgs;
			if (args != null)
			{
				// Hand zoom is cleared before the card is shown for discarding, and the event is
				// passed on so that step can complete it.
				_sessionCards.GraphicHand.UnZoomCards();
		        _sessionCards.ShowHandCardForDiscarding(args.Card, graphicEvent);
			}
			else
				graphicEvent.OnEventDone();
		}

		private void DiscardHandCard(GraphicEvent graphicEvent)
		{
			var args = graphicEvent.Args as CardDiscardedArgs;
			if (args != null)
			{
	            // The lookup goes from the logic card to its graphic hand card and gives null when
	            // none matches, in which case the event completes without animation.
	            var card = _sessionCards.FindHandCard(args.Card);
	            if (card != null)
	            {
	                // The discard animation receives the event, so the event completes with the
	                // animation and not here.
	                card.LaunchDiscardAnimation(graphicEvent);
	            }
	            else
	            {
	                graphicEvent.OnEventDone();
	            }
			}
			else
				graphicEvent.OnEventDone();
		}

		private void RemoveHandCard(GraphicEvent graphicEvent)
		{
			// The base CardEventArgs type is used, so discarded and played cards both come through
			// this handler.
			var args = graphicEvent.Args as CardEventArgs;
			if (args != null)
			{
				var card = _sessionCards.FindHandCard(args.Card);
				if (card != null)
				{
					// Example: a discarded card goes to the wound pile, and a played Colorless
					// card does too, but any other played card is only removed from the hand.
					bool shouldGoToWoundPile = ShouldCardGoToWoundPile(args);
					_sessionCards.RemoveHandCard(card, !shouldGoToWoundPile);
					if (shouldGoToWoundPile)
						AddCardToWoundPile(card);
				}	
				
				// The selection is cleared even when no graphic card was found.
				_selectedCard = null;
			}
			// Unlike the discard handler, completion here does not wait for any animation.
			graphicEvent.OnEventDone();
		}

		private bool ShouldCardGoToWoundPile (CardEventArgs args)
		{
			if (args is CardDiscardedArgs || (args is CardPlayedArgs && args.Card.CardType == CardType.Colorless))
				return true;
			return false;
		}

		private void AddCardToWoundPile (GraphicCard3d card)
		{
			// Place in wound pile and activate button (if it wasn't created yet).
			_sessionCards.AddCardToWoundPile(card);
			// The button is made interactable on every addition and is not switched off here.
			_sessionHUD.Buttons.WoundPileButton.interactable = true;
		}

		private void LaunchAnimateOpponentCard(GraphicEvent graphicEvent)
	    {
	        var args = graphicEvent.Args as UICardArgs;
	        if (args != null)
	        {
	            // The opponent zoom receives the event and is responsible for completing it.
	            _sessionCards.LaunchOpponentSmoothZoom(args.LogicCard, graphicEvent);
	        }
	        else
	        {
	            graphicEvent.OnEventDone();
	        }
	    }

		private void LaunchOpponentCardPlayedFx(GraphicEvent graphicEvent)
		{
		    _sessionCards.LaunchOpponentCardPlayed(graphicEvent);
		}

		private void LaunchOpponentCardDiscardedFx (GraphicEvent graphicEvent)
		{
			_sessionCards.LaunchOpponentDiscardAnimation(graphicEvent);
		}

		private void ResetOpponentCard(GraphicEvent graphicEvent)
		{
		    // The reset has no animation, so the event completes right after it.
		    _sessionCards.ResetOpponentAnimatedCard();
			graphicEvent.OnEventDone();
		}

		private void InitializeHandCard(GraphicEvent graphicEvent)
		{
			var args = graphicEvent.Args as CardDrawnArgs;
			if (args != null)
			{
				// The returned card is used without a null check.
				var card = _sessionCards.InitializeHandCard(args.Card);
				// Currently always play appear animation
				card.PlayAppearFx();
	            // Applied after the appear FX has started, so the cost shown on a new card comes
	            // from the session.
	            SetManaCost(card);
			}
			graphicEvent.OnEventDone();
		}

	    private void SetManaCost(GraphicCard3d graphicCard)
	    {
	        // The cost comes from _gameSession.GetCardCost and is written through
	        // SetOverridenManaCost, so the shown value follows the session's computation for that
	        // logic card.
	        int baseCardCost = _gameSession.GetCardCost(graphicCard.LogicCard);
	        graphicCard.SetOverridenManaCost(baseCardCost);
	    }

	    private bool IsTouchPointInHandZone (Vector2 touchPointPosition)
		{
			return _sessionCards.IsTouchPointInHandZone(touchPointPosition);
		}

		private void PlayCardShine(GraphicEvent graphicEvent)
		{
			var args = graphicEvent.Args as CardPlayedArgs;
			if (args != null)
			{
				var graphicCard = _sessionCards.FindHandCard(args.Card);
				if (graphicCard != null)
				{
					// Raise temporarily above other hand cards only if card is being
                    // displayed on screen; if card is viewed through MemoryCardViewer,
                    // no need to raise it
                    var wasCardOnScreen = _sessionCards.IsCardOnScreen(graphicCard);
					// The running animation is stopped before the played FX starts, and the FX
					// receives the event to complete it.
					graphicCard.StopAnimation();
                    graphicCard.PlayCardPlayedFx(wasCardOnScreen, graphicEvent);
				}					
				else
				{
					// A missing card is logged, and the event is still completed so processing
					// goes on.
					Debug.LogErrorFormat("PlayCardShine - Cannot find hand card of id {0}", args.Card.DatabaseId);
					graphicEvent.OnEventDone();
				}
			}
			else
			{
				Debug.LogErrorFormat("PlayCardShine - The args are not of CardPlayedArgs type, but of type {0}", graphicEvent.Args.GetType().Name);
				graphicEvent.OnEventDone();
			}
		}

		private void LaunchCycledCardEffet(GraphicEvent graphicEvent)
		{
			var args = graphicEvent.Args as CardCycledFromSlotArgs;
			if (args != null && args.Card != null)
			{
				// The slot is picked by side (true when the event actor is the local owner) and by
				// slot type.
				var slot = _sessionHUD.Slots.GetGraphicSlot(args.EventActor==_owner,args.Slot.Type);
				// Example: a slot at (5, 2, 0) gives a crush position of (5, -8, -10), 10 units
				// lower and 10 units toward negative Z.
				var crushPosition = slot.transform.position + new Vector3(0, -10, -10);
				_fxManager.LaunchCrushFx(crushPosition, graphicEvent);
			}
			else
			{
				graphicEvent.OnEventDone();
			}
		}

		private void LaunchSpawnFx(GraphicEvent graphicEvent)
		{
			var args = graphicEvent.Args as CardPlayedArgs;
			// Face-down cards and a missing FX manager skip the spawn FX, and the event completes
			// at once.
			if (args != null && !args.Card.FaceDown && _fxManager != null)
			{
				// The FX appears at the position of the card owner's rabbid and is chosen by the
				// card's type.
				var rabbid = GetRabbid(args.Card.OwnerPlayer);
				var spawnPosition = rabbid.transform.position;
				_fxManager.LaunchSpawnFxAt(args.Card.CardInfo.Type, spawnPosition, graphicEvent);
			}
			else
			{
				graphicEvent.OnEventDone();
			}
		}

		private void NotifyCardPlayedAnimationEnded(GraphicEvent graphicEvent)
		{
			var args = graphicEvent.Args as CardPlayedArgs;
			if (args != null)
			{
				// Only the local player's cards clear this flag, which SetCardAsWaitingForPlay
				// sets.
				if (args.EventActor == _owner)
				{
					_waitingForCardPlayed = false;
				}
				
				var card = args.Card;
				// Listeners are told by database id once the played animation is over, and the
				// play is then logged for the acting player.
				AnimationEventsHandler.OnCardPlayedAnimationEnded(card.DatabaseId);
				Log(string.Format("Card {0} played ({1} - {2})", card.DatabaseId.ToString(), card.CardType.ToString(), card.CardInfo.Name), args.EventActor);
			}
			graphicEvent.OnEventDone();
		}

		private void AddDiscardedCardToWoundPile (GraphicEvent graphicEvent)
		{
			var args = graphicEvent.Args as CardEventArgs;
			if (args != null)
			{
				SoundManager.Instance.PlaySound(GameSound.GameSessionCardCrushedToWoundPile);
				// A new graphic card is created at the origin and filled from the logic card
				// instead of being looked up in the hand.
				var card = _sessionCards.InitializeDiscardedCard(Vector3.zero);
				card.Initialize(args.Card);
				AddCardToWoundPile(card);
			}
			graphicEvent.OnEventDone();
		}

		private void SetCardAsWaitingForPlay(GraphicCard3d graphicCard)
		{
			// The card loses its interactive components and shakes while the game waits for the
			// play to resolve; the flag is cleared by NotifyCardPlayedAnimationEnded for the
			// owner's card or at the next turn start.
			graphicCard.gameObject.RemoveInteractiveComponents();
			graphicCard.PlayShakingCardAnimation();
			_waitingForCardPlayed = true;
		}

        private void LaunchCardStatusFx(GraphicEvent graphicEvent)
        {
            var args = graphicEvent.Args as CardStatusChangedArgs;
            if (args != null)
            {
				// The slot is looked up by the card itself and may be null when no slot holds it,
				// in which case no status is applied.
				var slot = _sessionHUD.Slots.GetGraphicSlot(args.Card.OwnerPlayer==_owner,args.Card);
                if (slot != null)
                    slot.ApplyStatus(args.Status);
            }

            graphicEvent.OnEventDone();
        }

		private void RemoveCardStatusFx(GraphicEvent graphicEvent)
        {
			var args = graphicEvent.Args as SlotCardEventArgs;
			if (args != null)
			{
				// Here the slot is found by side and slot type, and its status is reset to
				// CardStatus.None.
				var slot = _sessionHUD.Slots.GetGraphicSlot(args.EventActor == _owner, args.Slot.Type);
				if (slot != null)
                	slot.ApplyStatus(CardStatus.None);
			}

            graphicEvent.OnEventDone();
        }

		private void IncreasePlayerEnergy(GraphicEvent graphicEvent)
		{
			var args = graphicEvent.Args as UIEnergyArgs;
			if (args != null)
			{
				// Unlike SetPlayerCurrentEnergy, this path also plays the refill sound and
				// notifies the character energy listeners.
				SoundManager.Instance.PlaySound(GameSound.GameSessionManaCristalRefilled);
				SetEnergy(args.EventActor, args.EnergySlots, args.CurrentEnergy);
				AnimationEventsHandler.OnCharacterEnergyUnlocked(graphicEvent);
			}
			graphicEvent.OnEventDone();
		}

		private void SetPlayerCurrentEnergy(GraphicEvent graphicEvent)
		{
			var args = graphicEvent.Args as UIEnergyArgs;
			if (args != null)
			{
				SetEnergy(args.EventActor, args.EnergySlots, args.CurrentEnergy);
			}
			graphicEvent.OnEventDone();
		}

		private void SetEnergy(ActorType player, int energySlots, int currentEnergy)
		{
			// player == _owner selects whether the local player's energy display or the opponent's
			// is updated.
			_sessionHUD.SetEnergy(energySlots, currentEnergy, player == _owner);
		}

		private void StopPlayingActor(GraphicEvent graphicEvent)
		{
			// Unknown stands for no actor currently playing.
			_playingActor = ActorType.Unknown;
			graphicEvent.OnEventDone();
		}

		//==================================================================================
		// End game methods
		//==================================================================================

		private void DisplayEndGameMissionsCompleted(GraphicEvent graphicEvent)
		{
			// Each stored completed mission gets its own popup under the same localized title, and
			// an empty list shows none.
			foreach (var mission in _endGameCompletedMissions)
			{
				DisplayMissionCompletePopup(mission);
			}

			graphicEvent.OnEventDone();
		}

		private void DisplayMissionCompletePopup(Mission mission)
		{
			_sessionHUD.DisplayMissionCompletePopup(Strings.Get(StringID.MISSION_TITLE_MISSIONS_COMPLETE), mission.ComputeMissionDecription());
		}

		private void WaitForCharacters(GraphicEvent graphicEvent)
		{
			// The event completes only when the coroutine sees both characters ready, so it stays
			// pending for as long as either one is not.
			StartCoroutine(CoWaitForCharacters(graphicEvent));
		}

		private IEnumerator CoWaitForCharacters(GraphicEvent graphicEvent)
		{		
			var player = GetRabbid(_owner);
			var opponent = GetRabbid(_opponent);
			// Polls once per frame until both rabbids report IsReadyForAction.
			while (!player.IsReadyForAction || !opponent.IsReadyForAction)
			{
				yield return null;
			}

			graphicEvent.OnEventDone();
		}

		private void WaitForHudAnimations(GraphicEvent graphicEvent)
		{
			StartCoroutine(CoWaitForAnimations(graphicEvent));
		}

		private IEnumerator CoWaitForAnimations(GraphicEvent graphicEvent)
		{
			// Polls once per frame and completes the event once the HUD stat animations stop.
			while (_sessionHUD.IsPlayingStatAnimation())
			{
				yield return null;
			}

			graphicEvent.OnEventDone();
		}

		private void NotifyPlayerTurnBegan(GraphicEvent graphicEvent)
		{
			// Readiness is sent only while the game is still running, but the waiting-for-card
			// flag is reset at every turn start.
			if (!_gameSession.IsGameFinished())
			{
				NotifyClientReadiness();
			}
			
			_waitingForCardPlayed = false;
			graphicEvent.OnEventDone();
			Log("Turn Began", graphicEvent.Args.EventActor);
		}

		private void NotifyPlayerTurnEnded(GraphicEvent graphicEvent)
		{
			var args = graphicEvent.Args as PlayerTurnEndedArgs;
			if (args != null)
			{
				// End-of-turn listeners are notified only when the args are PlayerTurnEndedArgs.
				AnimationEventsHandler.OnPlayerEndTurnAnimationEnded(args.EventActor);
			}
			graphicEvent.OnEventDone();
			Log("Turn Ended", graphicEvent.Args.EventActor);
			// After each turn end, unused assets are unloaded and a full garbage collection runs,
			// after the event has already been completed.
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
		}

	    private void RemoveVisualStatusFromCharacters(GraphicEvent graphicEvent)
	    {
	        var ownerRabbid = GetRabbid(_owner);
	        var opponentRabbid = GetRabbid(_opponent);
	        // Status FX are stopped on both characters before the event completes.
	        ownerRabbid.StopAllStatusFx();
	        opponentRabbid.StopAllStatusFx();

	        graphicEvent.OnEventDone();
	    }
		
		//==================================================================================
		// Button event methods
		//==================================================================================

		private void EndTurnButtonHandler()
		{
			// The guard lets only one end-turn request through; the flag is set after sending and
			// is not cleared in this file.
			if (_endTurnRequestedByPlayer)
				return;
			_sessionHUD.PlayEndTurnUpAnimation();
			SoundManager.Instance.PlaySound(GameSound.GameSessionEndOfTurn);
			// Sending goes through SendCommand, which may drop the command or turn it into a
			// replay step.
			SendCommand(new EndTurnCommand { Sender = _owner , Receiver = ActorType.Server});
			_endTurnRequestedByPlayer = true;
		}

		private void ShowEndTurnGlow()
		{
			// The glow turns on only when the owner has no playable card, no remaining character
			// moves and no activable slot card; an early return leaves the glow as it was.
			if(_gameSession.GetPlayableCards(_owner).Any())
				return;

			if(_gameSession.GetCharacterRemainingMoves(_owner) > 0)
				return;

			// Iterates every enum value from Weapon through Item inclusive, so this depends on the
			// declared order of SlotType.
			for (SlotType slotType = SlotType.Weapon; slotType <= SlotType.Item; slotType++)
			{
				var slot = _sessionHUD.Slots.GetGraphicSlot(true, slotType);
				if (slot != null && slot.HoldsCard)
				{
					// Any single activable card in an owner slot is enough to hold the glow back.
					var activationStatus = _gameSession.GetCardActivationStatus(slot.SessionLogicCard);
					if(activationStatus == CardActivationStatus.Activable)
						return;
				}
			}

			_sessionHUD.ActivateEndTurnGlow(true);
		}

		//=========================================================================================================
		// End game sequence methods
		//=========================================================================================================

		// Display end of game visuals
		private void InitiateEndGame(GraphicEvent graphicEvent) // Called by "EndGameEvent"
		{
			// args is null when the end-game event comes from the UI and not from the game.
			var args = graphicEvent.Args as GameEndedArgs;
			// Resetting to Start means the first advance lands on the enum value that follows
			// Start.
			_endSequenceStep = EEndSequenceStep.Start;

			// Debut de sequence end game uniquement si l'event end game vient du jeu / pas de l'UI
			if (args != null)
			{
				// Every touch layer is disabled here, and LeaveGameSession enables them again.
				foreach (var layer in TouchManager.Instance.Layers)
				{
					layer.enabled = false;
				}

				if (_sessionHUD.PlayerDisconnectionPopupInst.IsDisplayed || _sessionHUD.PlayerDisconnectionPopupInst.OpeningRequested )
				{
					_sessionHUD.PlayerDisconnectionPopupInst.Hide();
				}

				// This flag stops DisplayDisconnectionPopup from showing anything after the end.
				_hasGameEnded = true;
			}

			// Display error handling popup
			if (args.GameResultInfos.ErrorOccured != GameResultError.None)
			{
				// On an error only the back-to-home popup is shown, and the sequence is not
				// advanced.
				HandleEndGameErrors(args);
			}
			// Normal sequence
			else
			{
				// The result is kept because the later steps read XP, rewards, ranks and unlocks
				// from it.
				_gameResultInfos = args.GameResultInfos;
				_sessionHUD.InitiateEndGame(_gameResultInfos);
				GoToNextEndSequenceStep();
			}

			graphicEvent.OnEventDone();
		}

		private void GoToNextEndSequenceStep()
		{
			// A started game advances one enum value at a time; a game that never started jumps
			// straight to EndGame, skipping every visual step.
			if (_hasGameStarted)
				_endSequenceStep++;
			else
				_endSequenceStep = EEndSequenceStep.EndGame;

			// Each case's method calls this method again, either directly when it has nothing to
			// show or through a HUD callback, until EndGame is reached.
			switch (_endSequenceStep)
			{
				case EEndSequenceStep.ZoomForEndGame:
					// HasWon picks both the win or loss music context and the matching sound.
					SoundManager.Instance.SetContextState(HasWon ? ContextState.GameWin : ContextState.GameLoose);
					SoundManager.Instance.PlaySound(HasWon ? GameSound.GameSessionGameWin : GameSound.GameSessionGameLoose);
					DisplayEndGameZoomSequence();
					break;
				case EEndSequenceStep.GameResultPanel:
					DisplayEndGamePanel();
					break;
				case EEndSequenceStep.XpAndLevelProgression:
					SoundManager.Instance.SetContextState(ContextState.EndGameXp);
					GoToXpProgressionDisplay();
					break;
				case EEndSequenceStep.LevelReward:
					SoundManager.Instance.SetContextState(ContextState.EndGameRewards);
					DisplayLevelRewardWindow();
		            break;
	            case EEndSequenceStep.AchievementReward:
	                DisplayAchievementReward();
	                break;
				case EEndSequenceStep.QuestReward:
					DisplayQuestReward();
					break;
				case EEndSequenceStep.CharacterUnlocking:
					DisplayCharacterUnlocking();
					break;
				case EEndSequenceStep.ClosePanel:
	                CloseRewardPanel();
					break;
				case EEndSequenceStep.EndGame:
					InvokeEndGameEvent();
					break;
				// Values outside the listed steps also end the sequence.
				default:
					InvokeEndGameEvent();
					break;
			}
		}

		// Phase 0 : zoom
		private void DisplayEndGameZoomSequence()
		{
			// When the game ends before both mulligans are done, the mulligan is closed and the
			// play scene is set up as InitPlayScene would do, so the zoom runs on the play camera.
			if (!HaveBothPlayersPerformedMulligan())
			{
				_sessionCards.CloseMulligan();
				_sessionCards.MainCamera.depth = 2;
				_sessionHUD.InitPlayScene();
			}

			// false switches the arena camera blur off.
			BlurArenaCameraView(false);
			_sessionHUD.HideHud();
			_sessionArena.HideBoardTiles();
			_sessionCards.HideHandCards();

			var rabbid = GetRabbid(_owner);
			rabbid.DetachWeapon();
			// The owner's rabbid faces the camera only when it is not grounded and the player has
			// not conceded.
			if (!rabbid.IsGrounded && !_hasGivenUp)
			{
				rabbid.FaceCamera();
			}

			HideOpponentRabbid();
			
			ZoomForEndGame();
		}

		private void HideOpponentRabbid()
		{
			GetRabbid(_opponent).gameObject.SetActive(false);
		}

		/// <summary>
		/// Both tweens run for one second, but only the move tween has a completion callback.
		/// </summary>
		private void ZoomForEndGame()
		{
			var cameraPosition = GetEndGameCameraPosition();
			Hashtable hashRotation = new Hashtable();
			hashRotation.Add("rotation", cameraPosition["rotation"]);
			hashRotation.Add("time", 1f);
			Hashtable hashPosition = new Hashtable();
			hashPosition.Add("position", cameraPosition["position"]);
			hashPosition.Add("time", 1f);
			// iTween calls this method by name on this object, so renaming OnZoomForEndGameDone
			// would silently stop the sequence.
			hashPosition.Add("oncomplete", "OnZoomForEndGameDone");
			hashPosition.Add("oncompletetarget", gameObject);
			iTween.RotateTo(Camera.main.gameObject, hashRotation);
			iTween.MoveTo(Camera.main.gameObject, hashPosition);
		}

		private void OnZoomForEndGameDone()
		{
			SoundManager.Instance.PlaySound(GameSound.GameSessionGameEnd);
			GoToNextEndSequenceStep();
		}

		// Phase 1 : Main reward panel
		private void DisplayEndGamePanel()
		{
			SoundManager.Instance.PlaySound(HasWon ? GameSound.EndGamePanelVictory : GameSound.EndGamePanelDefeat);
			// The result panel calls GoToNextEndSequenceStep when it is done.
			_sessionHUD.DisplayEndGameResultPanel(GoToNextEndSequenceStep);
			// A rank change from 1 to 0 stores the "displayEliteRankPopup" flag as 1 in
			// PlayerPrefs.
			if (_gameResultInfos.AfterGameInfos.Rank == 0 && _gameResultInfos.BeforeGameInfos.Rank == 1)
			{
				PlayerPrefs.SetInt("displayEliteRankPopup", 1);
			}
		}

		// Phase 2 : Xp display
		private void GoToXpProgressionDisplay()
		{
			// The result screen is hidden first, even when the XP step is then skipped.
			_sessionHUD.UndisplayEndGameResultScreen();

			// Do not display XP progression in FRIEND_DUEL
			if (Menu.CurrentGameMode == GameMode.FriendDuel)
			{
				GoToNextEndSequenceStep();
				return;
			}

			// Nothing to display if the XP has not changed
			if (_gameResultInfos.AfterGameXpInfos.Level == _gameResultInfos.BeforeGameXpInfos.Level
				&& _gameResultInfos.AfterGameXpInfos.XpInLevel == _gameResultInfos.BeforeGameXpInfos.XpInLevel)
			{
				GoToNextEndSequenceStep();
				return;
			}

			// Sound
			SoundManager.Instance.PlaySound(GameSound.EndGamePanelXp);

			var rabbid = GetRabbid(_owner);
			rabbid.SetInXp();
			rabbid.PlayEndGameHappinessAnimation();
			_sessionHUD.DisplayXpUpdate();
			// The skip handler stays subscribed until a touch arrives after the XP animation is
			// complete.
			TouchManager.Instance.TouchesBegan += OnXpUpdateSkip;
		}

		private void DisplayCharacterUnlocking()
		{
			// CharacterClassType.None means no class was unlocked, so the step is skipped.
			if (_gameResultInfos.UnlockedClass != CharacterClassType.None)
			{
				var rabbid = GetRabbid(_owner);
				rabbid.SetInReward();
				rabbid.PlayEndGameHappinessAnimation();
				_sessionHUD.ShowCharacterUnlockedPopup();
				_sessionHUD.SetRewardModuleClickEvent(GoToNextEndSequenceStep);
			}
			else GoToNextEndSequenceStep();
		}

        private void DisplayAchievementReward()
        {
            // Shows the first unlocked achievement and removes it, then registers itself as the
            // click callback, so two achievements take three calls: two windows, then the advance.
            if (_gameResultInfos.AchievementUnlock.Count > 0)
            {
                var achievementId = _gameResultInfos.AchievementUnlock[0];
                var rewardsParams = RewardManager.GetRewardListParametersFromHolderId(achievementId);
				var taskInfo = Globals.TasksDatabase.FindTask(achievementId);
                string achievementDescription = Strings.GetLocalizedTaskDescriptionFormat(taskInfo);
                string achievementTitle = Strings.GetLocalizedTaskTitleFormat(taskInfo);
                var rabbid = GetRabbid(_owner);
                rabbid.SetInReward();
                rabbid.PlayEndGameHappinessAnimation();
                _sessionHUD.DisplayRewardWindow(achievementTitle, achievementDescription, rewardsParams);
                _sessionHUD.SetRewardModuleClickEvent(DisplayAchievementReward);
                _gameResultInfos.AchievementUnlock.RemoveAt(0);
            }
            else GoToNextEndSequenceStep();
        }

		private void DisplayQuestReward()
		{
			// Earn quest rewards
			if (_gameResultInfos.HasWonDailyQuest)
			{
				// Only the won flag comes from the game result; the quest id and rewards are read
				// from QuestManager.
				var questId = Menu.QuestManager.GetLastWonQuestId();
				var rewards = Menu.QuestManager.GetRewardList();
				string questDescription = Strings.GetLocalizedTaskDescription(questId);
				string questTitle = Strings.GetLocalizedRewardScreenTitle(questId);
				var rabbid = GetRabbid(_owner);
				rabbid.SetInReward();
				rabbid.PlayEndGameHappinessAnimation();
				_sessionHUD.DisplayRewardWindow(questTitle, questDescription, rewards);
				_sessionHUD.SetRewardModuleClickEvent(GoToNextEndSequenceStep);
			}
			else GoToNextEndSequenceStep();
		}

		private void HandleEndGameErrors (GameEndedArgs e)
		{
			// "Unknown error" is kept for unhandled error types, which are also logged as
			// warnings.
			string errorMessage = "Unknown error";

			switch (e.GameResultInfos.ErrorOccured)
			{
				case GameResultError.NoConnection:
				// No connection and a session that is already over share the same message.
				case GameResultError.SessionIsOver:
					errorMessage = Strings.Get(StringID.SESSION_POPUP_END_ERR_NOCONNECTION);
					break;
				case GameResultError.StoreProfileError:
					errorMessage = Strings.Get(StringID.SESSION_POPUP_END_ERR_STOREPROFILE);
					break;
				default:
					Debug.LogWarning("EndGame - An error is not handled: " + e.GameResultInfos.ErrorOccured);
					break;
			}

			ShowBackToHomePopup(errorMessage);
		}

		//===========================================================

		private void InitPlayScene (GraphicEvent graphicEvent)
		{
			SoundManager.Instance.PlaySound(GameSound.GameSessionGameStart);
			SoundManager.Instance.SetContextState(ContextState.GameStart);
			// The hand is built from the mulligan cards before the mulligan closes and the camera
			// depth is raised.
			_sessionCards.InitializeHandWithMulliganCards();
			_sessionCards.CloseMulligan();
			_sessionCards.MainCamera.depth = 2;
			_sessionHUD.InitPlayScene();
			graphicEvent.OnEventDone();

			// The Android back key is enabled after the event completes, and only outside tutorial
			// mode.
			if (Menu.CurrentExecMode != ExecMode.Tutorial)
				MsdkHandler.Instance.EnableAndroidBackKey();
		}

		public void GiveUp()
		{
			// _hasGivenUp keeps the concede to a single send and also stops the rabbid from facing
			// the camera in the end zoom.
			if (_hasGivenUp)
			{
				return;
			}

			var command = new ConcedeCommand { Sender = _owner, Receiver = ActorType.Server };
		    // The command is sent straight through the gateway, so the block applied in
		    // SendCommand does not hold it back.
		    NetworkGatewayManager.Default.Send(command);
			_hasGivenUp = true;
		}

		private void SendCommand(GameCommand command)
		{
			// When sending is not blocked, the command is sent and the last-action timer may
			// restart; when blocked, only an EndTurnCommand in a replay becomes a
			// NextReplayStepCommand, and every other command is dropped.
			if (!_commandsSendingBlocked)
			{
				NetworkGatewayManager.Default.Send(command);
				if(ShouldCheckForWaitingAnimations)
					RestartLastActionTimer();
			}
			else if (Menu.IsReplayGame() && command is EndTurnCommand)
			{
				var nextStepCommand = new NextReplayStepCommand { Sender = _owner, Receiver = ActorType.Server };
				NetworkGatewayManager.Default.Send(nextStepCommand);
			}
		}

		// If Touch gets interrupted, skip the fx (Android / iOS)
		private void OnXpUpdateSkip(object sender, TouchEventArgs e)
		{
			// Touches are ignored until the XP animation is complete, and the first touch after
			// that unsubscribes, plays the vanish sound and starts the exit animation.
			if (_sessionHUD.IsXpAnimComplete())
			{
				TouchManager.Instance.TouchesBegan -= OnXpUpdateSkip;
				SoundManager.Instance.PlaySound(GameSound.EndGamePanelXpVanished);
				_sessionHUD.RevokeXpUpdate(OnXpAnimationOutCompleted);
			}
		}

		private void OnXpAnimationOutCompleted()
		{
			// Runs once the exit animation ends, then moves on to the level reward step.
			_sessionHUD.UndisplayXpUpdate();
			GoToNextEndSequenceStep();
		}

		// Level reward display
		private void DisplayLevelRewardWindow()
	    {
		    int levelUpId = _gameResultInfos.LevelUpRewardId;
			// -1 means there is no level-up reward, so the step is skipped.
			if(levelUpId != -1)
		    {
			    List<RewardParameters> rewardsParams = RewardManager.GetRewardListParametersFromHolderId(levelUpId);
			    string levelUpDescription = Strings.GetLocalizedTaskDescription(levelUpId);
			    string levelUpTitle = Strings.GetLocalizedRewardScreenTitle(levelUpId);
			    var rabbid = GetRabbid(_owner);
			    rabbid.SetInReward();
			    rabbid.PlayEndGameHappinessAnimation();
			    _sessionHUD.DisplayRewardWindow(levelUpTitle, levelUpDescription, rewardsParams);
			    _sessionHUD.SetRewardModuleClickEvent(GoToNextEndSequenceStep);
		    }
			else GoToNextEndSequenceStep();
	    }

		private void BlurArenaCameraView(bool on)
		{
			// When the arena camera has no BlurOptimized component, nothing changes.
			var camBlursEffect = _sessionArena.MainCamera.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>();
			if (camBlursEffect != null)
			{
				camBlursEffect.enabled = on;
			}
		}

		private void CloseRewardPanel()
	    {
			// The reward module calls GoToNextEndSequenceStep once it has closed.
			_sessionHUD.UndisplayRewardModule(GoToNextEndSequenceStep);
	    }

		private void InvokeEndGameEvent()
		{
			EndGameEvent.Invoke();
			// The session is left from here only when the game never started.
			if (!_hasGameStarted)
			{
				LeaveGameSession();
			}
		}

		private void CheckOnboarding()
		{
			if (Menu.IsSoloGame())
			{
				// Onboarding counters move one step only from a specific value: MainMenuOnboarding
				// from 2 to 3 in solo games, and QuestOnboarding from 1 to 2 after winning a daily
				// quest.
				if (Menu.ClientProfileSession.MainMenuOnboarding == 2)
				{
					Menu.ClientProfileSession.MainMenuOnboarding++;
				}

				if (!Menu.ClientProfileSession.HasSeenPractice)
				{
					Menu.ClientProfileSession.HasSeenPractice = true;
				}
			}

			if (Menu.CurrentGameMode == GameMode.DailyQuest)
			{
				if (Menu.ClientProfileSession.QuestOnboarding == 1 && _gameResultInfos.HasWonDailyQuest)
				{
					Menu.ClientProfileSession.QuestOnboarding++;
				}
			}
		}

		// Execute before leaving session to launch Main Menu, see SessionManager
		private void LeaveGameSession()
		{
			// The loading screen is shown and onboarding is updated before teardown, and then
			// touch layers come back on for the menu.
			_sessionHUD.ShowLoading(true);
			CheckOnboarding();

			// Reactivate touch on game is live and launch unloading assets
			foreach (var layer in TouchManager.Instance.Layers)
			{
				layer.enabled = true;
			}

			StartCoroutine(CoUnloadThenLeave());
		}

		private IEnumerator CoUnloadThenLeave()
		{
			// Destroy takes effect at the end of the frame, so the one-frame yields let the
			// players and match info go before the HUD and assets are unloaded.
			if (_player1 != null)
			{
				Destroy(_player1.gameObject);
			}

			if (_player2 != null)
			{
				Destroy(_player2.gameObject);
			}

			if (_matchInfoHolder != null)
			{
				Destroy(_matchInfoHolder.gameObject);
			}

			Menu.SetExecMode(ExecMode.None);

			yield return null;

			if (_sessionHUD != null)
			{
				// Graphic asset references are removed from the HUD before DestroyImmediate
				// destroys it at once, and the loader then unloads its assets.
				_sessionHUD.gameObject.RemoveGraphicAssetsReferences(true);
				DestroyImmediate(_sessionHUD.gameObject);
			}
			if (_assetsLoader != null)
			{
				_assetsLoader.UnloadAssets();
			}

			yield return null;

			Resources.UnloadUnusedAssets();
			System.GC.Collect();

			// One more frame passes after the unload request and garbage collection before the
			// "Menu" scene is loaded.
			yield return null;

			// Leave session now
			Application.LoadLevel("Menu");
		}

	    private void DisplayDisconnectionPopup()
	    {
			// Nothing happens while both players are connected, after the game has ended or in a
			// tutorial.
			if(OwnerInfo.IsConnected && OpponentInfo.IsConnected)
				return;

			// Don't display it if the game has finished
			if (_hasGameEnded)
				return;

			// Don't display the popup in tutorial mode
			if (Menu.IsTutorialGame())
				return;


			var popup = _sessionHUD.PlayerDisconnectionPopupInst;
		    // The popup is needed when the owner is disconnected, or when only the opponent is and
		    // it is not the owner's turn; example: owner connected, opponent disconnected and
		    // owner playing gives false, so the popup is hidden.
		    bool shouldDisplayPopup = !OwnerInfo.IsConnected
		                              || ((OwnerInfo.IsConnected && !OpponentInfo.IsConnected) && !IsPlaying(_owner));

			// A pending opening request shows the info and hides the loading screen once bundles
			// are loaded.
			if (popup.OpeningRequested && shouldDisplayPopup)
			{
				popup.DisplayRequestedInfo();
				// Hide loading : by default, the last scene load automatically hides the loading,
				// but if the scene load doesn't happen, the loading must be manually hidden
				if (_assetsLoader != null && _assetsLoader.AreBundlesLoaded)
				{
					_sessionHUD.ShowLoading(false);
				}
			}

			// Brings the popup's visibility into line with shouldDisplayPopup in either direction.
			if (popup.IsDisplayed != shouldDisplayPopup)
		    {
			    if (shouldDisplayPopup)
		        {
		            popup.DisplayRequestedInfo();
		        }
		        else popup.Hide();
		    }

			if(popup.IsDisplayed)
			{
				// The timer shows the time bank of whoever disconnected first, floored at zero.
				var timer = popup.FirstDisconnectedIsLocal ? GetClampedRemainingTimeBank(_owner) : GetClampedRemainingTimeBank(_opponent);
				var timerFinal = Mathf.Max(timer, 0f);
				popup.SetTimer(timerFinal);
			}
	    }
	}
}
