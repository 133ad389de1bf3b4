/*
 * Tracks the player's current missions through a game session and through profile actions, and
 * passes mission completions on to outside listeners. Missions are built from the profile's
 * mission parameters. RegisterGameSessionEvents then hooks game events, and each handler filters
 * by acting player and calls a Treat method. That method takes the incomplete missions of one goal
 * type and raises their completion value when the mission's parameters match. When a mission
 * reports completion, the manager sets the session owner on it and raises it again through its own
 * MissionCompleted event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.DataHolders;
using Assets.Scripts.NetworkClasses;

namespace Assets.Scripts.Missions {
	public class MissionManager {
		private GameSession _gameSession;
		/// <summary>
		/// Source for drawing a random repeatable mission; created once per manager.
		/// </summary>
		private Random _randomSeed;
		/// <summary>
		/// Highest order value already reached among ordered missions; GetNextOrderedMission
		/// returns the first database mission above it. The profile constructor leaves it at zero.
		/// </summary>
		private int _maxOrderedMissionIndex;
		/// <summary>
		/// Read through the stored session, so it is only available after RegisterGameSessionEvents
		/// has stored one.
		/// </summary>
		private ActorType _actorType { get { return _gameSession.Owner; } }
		private int _nbOfCompletedMission;
		private NodeProfile _profile;
		private List<Mission> _currentMissionList = new List<Mission>(5);
		/// <summary>
		/// Ids of the parameters the missions were built from, used to leave current missions out
		/// when drawing repeatable ones.
		/// </summary>
		private List<int> _currentMissionListIds = new List<int>(5);

		public MissionManager(NodeProfile profile) {
			_profile = profile;
			_randomSeed = new Random();
			InitMissionListFromProfile();
		}

		/// <summary>
		/// Uses the client session's profile and its stored ordered-mission index.
		/// </summary>
		public MissionManager()
		{
			_profile = Menu.ClientProfileSession.Profile;
			_randomSeed = new Random();
			_maxOrderedMissionIndex = Menu.ClientProfileSession.OrderedMissionIndex;

			InitMissionListFromProfile();
		}

		/// <summary>
		/// Raised once per mission completion, after the owner has been set on the args.
		/// </summary>
		public event EventHandler<MissionCompletedArgs> MissionCompleted;

		public int MissionCount { get { return _currentMissionList.Count; } }

		/// <summary>
		/// Rebuilds the mission list from the profile's mission parameters in their stored order;
		/// with no parameters the list stays empty. Completion handlers are not attached here but
		/// in RegisterGameSessionEvents.
		/// </summary>
		public void InitMissionListFromProfile()
		{
			_currentMissionList.Clear();
			if (_profile.data.sec.missionParameters != null)
				foreach (var param in _profile.data.sec.missionParameters.Content)
				{
					Mission mission = new Mission(param);
					_currentMissionList.Add(mission);
					_currentMissionListIds.Add(param.Id);
				}
		}

		/// <summary>
		/// Stores the session and subscribes the progress handlers to its game events. Mission
		/// handlers are detached before being attached, so a repeated call does not subscribe
		/// MissionCompleteHandler twice on one mission, which would raise MissionCompleted twice
		/// per completion; removing a handler that was never added does nothing.
		/// </summary>
		public void RegisterGameSessionEvents(GameSession gameSession) {
			_gameSession = gameSession;
			_gameSession.RegisterCharacterMovedHandler(MoveHandler);
			_gameSession.RegisterCharacterDamaged(CharacterDamagedHandler);
			_gameSession.RegisterAttackStartedHandler(AttackStartedHandler);
			_gameSession.RegisterCardPlayedHandler(CardPlayedHandler);
			_gameSession.RegisterCardPaidAbilityActivatedHandler(CardPaidAbilityActivatedHandler);
			InternalUnregisterMissionCompleteHandler();
			InternalRegisterMissionCompleteHandler();
		}

		private void RegisterProfileEvents () {
			Menu.ClientProfileSession.RegisterPackOpeningCompletedHandler (PackOpeningCompletedHandler);
			Menu.ClientProfileSession.RegisterDeckCreationCompletedHandler (DeckCreationCompletedHandler);
		}

		/// <summary>
		/// Null handlers are ignored rather than added.
		/// </summary>
		public void RegisterMissionCompleteHandler(EventHandler<MissionCompletedArgs> handler) {
			if (handler == null) {
				return;
			}

			MissionCompleted += handler;
		}

		public void UnregisterMissionCompleteHandler(EventHandler<MissionCompletedArgs> handler) {
			if (handler == null) {
				return;
			}

			MissionCompleted -= handler;
		}

		private void InternalRegisterMissionCompleteHandler() {
			foreach (var mission in _currentMissionList) {
				mission.MissionCompleted += MissionCompleteHandler;
			}
		}

		private void InternalUnregisterMissionCompleteHandler() {
			foreach (var mission in _currentMissionList) {
				mission.MissionCompleted -= MissionCompleteHandler;
			}
		}

		/// <summary>
		/// Returns the first mission-type task whose order value exceeds _maxOrderedMissionIndex,
		/// in database order, or null when none does. Example: with index 2 and order values 1, 2,
		/// 3, 4 listed in that order, the task with 3 is returned.
		/// </summary>
		private TaskHolder GetNextOrderedMission() {
			var missions = Globals.TasksDatabase.Tasks;
			return missions.Find(task => task.TaskParameters.TaskType == TaskType.Mission && task.TaskParameters.OrderValue > _maxOrderedMissionIndex);
		}

		/// <summary>
		/// Draws uniformly among repeatable missions that are not already current; Next's upper
		/// bound is exclusive, so the index runs from 0 to count minus one.
		/// </summary>
		private TaskHolder GetRandomMissionFromDatabase()
		{
			var missions = GetReapetableMissionsFromDatabase();
			return missions.ElementAt(_randomSeed.Next(0, missions.Count()));
		}

		/// <summary>
		/// Returns null instead of throwing for an index at or past the end.
		/// </summary>
		public Mission GetMissionAtIndex(int index) {
			return index < _currentMissionList.Count ? _currentMissionList[index] : null;
		}

		/// <summary>
		/// Missions without infos are skipped; null when no mission matches.
		/// </summary>
		public Mission GetMissionByTaskId(int taskId) {
			return _currentMissionList.Find(mission => mission.MissionInfos != null && mission.MissionInfos.DatabaseId == taskId);
		}
			
		private void UpdatemaxOrderedMissionIndex() {
			_profile.data.sec.orderedMissionIndex = _maxOrderedMissionIndex;
		}

		private void OrederedMissionIndexHandler(object sender, NodeProfileEventArgs e) {
			if (!e.success) {
				throw new Exception(e.errorMessage);
			}
		}

		/// <summary>
		/// Sets the session owner on the args before forwarding them to outside listeners.
		/// </summary>
		private void MissionCompleteHandler(object sender, MissionCompletedArgs e) {
			e.Actor = _actorType;
			TriggerMissionCompleted(e);
		}

		/// <summary>
		/// Copies the delegate to a local so that a handler removed on another thread between the
		/// null check and the call cannot make the call hit null.
		/// </summary>
		private void TriggerMissionCompleted(MissionCompletedArgs e) {
			EventHandler<MissionCompletedArgs> missionCompleted = MissionCompleted;
			if (missionCompleted != null) {
				missionCompleted(this, e);
			}
		}

		#region Event Handlers

		private void MoveHandler(object sender, CharacterMovedArgs e) {
			if (e.EventActor == _actorType) {
				TreatMoveOverMissions(e);
			}
		}

		private void CharacterDamagedHandler(object sender, CharacterDamagedArgs e) {
			// Reacts when the event's actor is the opponent; whether the owner caused the damage
			// is checked in TreatInflictHitsMissions.
			if (e.EventActor == GameTools.GetOtherPlayer(_actorType)) {
				TreatInflictHitsMissions(e);
			}
		}

		/// <summary>
		/// One attack can count for several goal types at once, since each Treat method tests its
		/// own flag.
		/// </summary>
		private void AttackStartedHandler(object sender, AttackStartedArgs e) {
			if (e.EventActor == _actorType) {
				TreatBackStabMissions(e);
				TreatCornerAttackMissions (e);
				TreatDistanceAttackMissions (e);
				TreatMeleeAttackMissions (e);
			}
		}

		private void CardPlayedHandler(object sender, CardPlayedArgs e) {
			if (e.EventActor == _actorType) {
				TreaPlayCardsMissions(e);
			}
		}

		private void CardPaidAbilityActivatedHandler(object sender, CardPaidAbilityActivatedArgs e)
		{
			if (e.EventActor == _actorType)
			{
				TreaUseCardsMissions(e);
			}
		}

		private void PackOpeningCompletedHandler(object sender, NodeProfileEventArgs e)
		{
			if(e.success==true){
				TreatBuyPackMissions ();
			}
		}

		private void DeckCreationCompletedHandler(object sender, NodeProfileEventArgs e){
			if (e.success == true) {
				TreatCreateDeckMissions ();
			}
		}
		#endregion

		/// <summary>
		/// Returns a new list, filtered by goal type and incompleteness at the time of the call.
		/// </summary>
		private List<Mission> GetUncompleteMissionsOfType(TaskGoalType type){
			return _currentMissionList.FindAll(mission => mission.MissionInfos.TaskParameters.GoalType == type && !mission.IsComplete);
		}

		/// <summary>
		/// Repeatable mission tasks whose database id is not among the current mission ids.
		/// </summary>
		private List<TaskHolder> GetReapetableMissionsFromDatabase()
		{
			return Globals.TasksDatabase.Tasks.FindAll(task => task.TaskParameters.TaskType == TaskType.Mission && task.TaskParameters.OrderType == TaskOrderType.Repeatable &&
				!_currentMissionListIds.Contains(task.DatabaseId));
		}

		/// <summary>
		/// Relies on the client session's completed-mission flags being indexed in the same order
		/// as the mission list. A mission counts when it is complete and the flag at its position
		/// is false.
		/// </summary>
		public bool HasUnclaimedCompletedMission () {
			return _currentMissionList.Find (mission => mission.IsComplete && !Menu.ClientProfileSession.CurrentCompletedMissions[_currentMissionList.IndexOf(mission)]) != null;
		}


		#region Progress Treatment

		/// <summary>
		/// Example: a move from position 3 to 7, or from 7 to 3, adds 4 to each matching mission.
		/// </summary>
		private void TreatMoveOverMissions(CharacterMovedArgs characterMovedArgs) {
			var missions = GetUncompleteMissionsOfType (TaskGoalType.MoveOverSpaces);
			var characterClass = _gameSession.GetCharacterClass (characterMovedArgs.EventActor);
			var opponentClass = _gameSession.GetCharacterClass(GameTools.GetOtherPlayer(characterMovedArgs.EventActor));

			foreach (var mission in missions) {
				var distance = Math.Abs(characterMovedArgs.Destination - characterMovedArgs.InitialPosition);
				if (mission.AreParametersFullfilled(_gameSession.nodeSession.CurrentGameMode, characterClass, opponentClass)) {
					mission.IncreaseCompletionValue(distance);
				}
			}
		}

		/// <summary>
		/// The event actor here is the damaged opponent. Its class is therefore passed second and
		/// the owner's class first, the same order the other Treat methods use. Damage the opponent
		/// dealt to itself is excluded, and so is damage whose card is not found on the board.
		/// Progress grows by the damage amount, not by one.
		/// </summary>
		private void TreatInflictHitsMissions(CharacterDamagedArgs characterDamagedArgs) {
			var missions = GetUncompleteMissionsOfType (TaskGoalType.InflictHits);
			var characterClass = _gameSession.GetCharacterClass (characterDamagedArgs.EventActor);
			var opponentClass = _gameSession.GetCharacterClass(GameTools.GetOtherPlayer(characterDamagedArgs.EventActor));

			foreach (var mission in missions) {
				var card = _gameSession.FindCardOnBoard(characterDamagedArgs.DamageCardId);
				if (characterDamagedArgs.DamageSource != characterDamagedArgs.EventActor && card != null && mission.IsCardTypeParamCorresponding(card.CardType)
					&& mission.AreParametersFullfilled(_gameSession.nodeSession.CurrentGameMode, opponentClass, characterClass)) {
					mission.IncreaseCompletionValue(characterDamagedArgs.DamageAmount);
				}
			}
		}

		/// <summary>
		/// Each matching attack with the backstab flag adds one.
		/// </summary>
		private void TreatBackStabMissions(AttackStartedArgs attackStartedArgs) {
			var missions = GetUncompleteMissionsOfType (TaskGoalType.Backstab);
			var characterClass = _gameSession.GetCharacterClass (attackStartedArgs.EventActor);
			var opponentClass = _gameSession.GetCharacterClass(GameTools.GetOtherPlayer(attackStartedArgs.EventActor));

			foreach (var mission in missions) {
				if (mission.AreParametersFullfilled(_gameSession.nodeSession.CurrentGameMode, characterClass, opponentClass) 
					&& attackStartedArgs.AttackFlags.Has(AttackFlags.Backstab)) {
					mission.IncreaseCompletionValue(1);
				}
			}
		}

		private void TreatCornerAttackMissions(AttackStartedArgs attackStartedArgs) {
			var missions = GetUncompleteMissionsOfType (TaskGoalType.CornerAttack);
			var characterClass = _gameSession.GetCharacterClass (attackStartedArgs.EventActor);
			var opponentClass = _gameSession.GetCharacterClass(GameTools.GetOtherPlayer(attackStartedArgs.EventActor));

			foreach (var mission in missions) {
				if (mission.AreParametersFullfilled(_gameSession.nodeSession.CurrentGameMode, characterClass, opponentClass) 
					&& attackStartedArgs.AttackFlags.Has(AttackFlags.Cornered)) {
					mission.IncreaseCompletionValue(1);
				}
			}
		}

		private void TreatDistanceAttackMissions(AttackStartedArgs attackStartedArgs) {
			var missions = GetUncompleteMissionsOfType (TaskGoalType.DistanceAttack);
			var characterClass = _gameSession.GetCharacterClass (attackStartedArgs.EventActor);
			var opponentClass = _gameSession.GetCharacterClass(GameTools.GetOtherPlayer(attackStartedArgs.EventActor));

			foreach (var mission in missions) {
				if (mission.AreParametersFullfilled(_gameSession.nodeSession.CurrentGameMode, characterClass, opponentClass) && attackStartedArgs.AttackFlags.Has(AttackFlags.Ranged)) {
					mission.IncreaseCompletionValue(1);
				}
			}
		}

		private void TreatMeleeAttackMissions(AttackStartedArgs attackStartedArgs) {
			var missions = GetUncompleteMissionsOfType (TaskGoalType.MeleeAtack);
			var characterClass = _gameSession.GetCharacterClass (attackStartedArgs.EventActor);
			var opponentClass = _gameSession.GetCharacterClass(GameTools.GetOtherPlayer(attackStartedArgs.EventActor));

			foreach (var mission in missions) {
				if (mission.AreParametersFullfilled(_gameSession.nodeSession.CurrentGameMode, characterClass, opponentClass) && attackStartedArgs.AttackFlags.Has(AttackFlags.HandToHand)) {
					mission.IncreaseCompletionValue(1);
				}
			}
		}
			
		/// <summary>
		/// Win missions are evaluated before play missions; both read classes through the session,
		/// so the session must still be registered.
		/// </summary>
		public void TreatEndGame (ActorType owner, ActorType winner) {
			TreatWinGameMissions(winner);
			TreatPlayGameMissions(owner);
		}

		/// <summary>
		/// Parameters are checked with the winner's class first, but progress is only added when
		/// the winner is the owner.
		/// </summary>
		private void TreatWinGameMissions(ActorType winner) {
			var missions = GetUncompleteMissionsOfType (TaskGoalType.WinGame);
			var characterClass = _gameSession.GetCharacterClass (winner);
			var opponentClass = _gameSession.GetCharacterClass(GameTools.GetOtherPlayer(winner));

			foreach (var mission in missions) {
				if (mission.AreParametersFullfilled(_gameSession.nodeSession.CurrentGameMode, characterClass, opponentClass) && winner == _actorType) {
					mission.IncreaseCompletionValue(1);
				}
			}
		}

		/// <summary>
		/// Counts the finished game for the owner whether or not they won.
		/// </summary>
		private void TreatPlayGameMissions(ActorType owner) {
			var missions = GetUncompleteMissionsOfType (TaskGoalType.PlayGame);
			var characterClass = _gameSession.GetCharacterClass (owner);
			var opponentClass = _gameSession.GetCharacterClass(GameTools.GetOtherPlayer(owner));

			foreach (var mission in missions) {
				if (mission.AreParametersFullfilled(_gameSession.nodeSession.CurrentGameMode, characterClass, opponentClass)) {
					mission.IncreaseCompletionValue(1);
				}
			}
		}

		/// <summary>
		/// Requires both the session parameters and the played card's type to match.
		/// </summary>
		private void TreaPlayCardsMissions(CardPlayedArgs cardPlayedArgs) {
			var missions = GetUncompleteMissionsOfType (TaskGoalType.PlayCards);
			var characterClass = _gameSession.GetCharacterClass (cardPlayedArgs.EventActor);
			var opponentClass = _gameSession.GetCharacterClass(GameTools.GetOtherPlayer(cardPlayedArgs.EventActor));

			foreach (var mission in missions) {
				if (mission.AreParametersFullfilled(_gameSession.nodeSession.CurrentGameMode, characterClass, opponentClass) && mission.IsCardTypeParamCorresponding(cardPlayedArgs.Card.CardType)) {
					mission.IncreaseCompletionValue(1);
				}
			}
		}

		private void TreaUseCardsMissions(CardPaidAbilityActivatedArgs cardPaidAbilityActivatedArgs)
		{
			var missions = GetUncompleteMissionsOfType(TaskGoalType.UseCards);
			var characterClass = _gameSession.GetCharacterClass(cardPaidAbilityActivatedArgs.EventActor);
			var opponentClass = _gameSession.GetCharacterClass(GameTools.GetOtherPlayer(cardPaidAbilityActivatedArgs.EventActor));

			foreach (var mission in missions)
			{
				if (mission.AreParametersFullfilled(_gameSession.nodeSession.CurrentGameMode, characterClass, opponentClass) && mission.IsCardTypeParamCorresponding(cardPaidAbilityActivatedArgs.Card.CardType))
				{
					mission.IncreaseCompletionValue(1);
				}
			}
		}

		/// <summary>
		/// Profile-side goals check no game session parameters; every incomplete mission of the
		/// type gets one.
		/// </summary>
		private void TreatBuyPackMissions(){
			var missions = GetUncompleteMissionsOfType (TaskGoalType.BuyCardPack);

			foreach (var mission in missions) {
				mission.IncreaseCompletionValue(1);
			}
		}

		private void TreatCreateDeckMissions(){
			var missions = GetUncompleteMissionsOfType (TaskGoalType.CreateDeck);

			foreach (var mission in missions) {
				mission.IncreaseCompletionValue(1);
			}
		}
		#endregion
	}
}
