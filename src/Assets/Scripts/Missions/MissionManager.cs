/*
 * Builds and tracks missions from task data. A Mission either restores saved MissionParameters,
 * looking up its task info by Id, or is created from a TaskHolder. In the second case it rolls
 * concrete requirements from the holder's task parameters: player and opponent classes, card type,
 * game mode, goal value and a weighted random reward. IncreaseCompletionValue adds progress,
 * clamps the counter at the goal and raises MissionCompleted whenever a call leaves the counter at
 * or above the goal. Title and description text are built by replacing placeholders with the
 * rolled values. AreParametersFullfilled and IsCardTypeParamCorresponding compare a game's setup
 * against the requirements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.DataHolders;
using UnityEngine;
using Assets.Scripts.Localization;

namespace Assets.Scripts.Missions
{
    /// <summary>
    /// Serializable wrapper around a list of MissionParameters; Content starts empty and can only
    /// be replaced inside the class, so callers add to the list it already holds.
    /// </summary>
    [Serializable]
    public class MissionParametersList
    {
        public MissionParametersList()
        {
            Content = new List<MissionParameters>();
        }

        public List<MissionParameters> Content { get; private set; }
    }

    /// <summary>
    /// Used for both the player and the opponent class requirements of MissionParameters; an empty
    /// Types list means no class restriction when matching.
    /// </summary>
    [Serializable]
    public class RequiredPlayerTypesList
    {
        public RequiredPlayerTypesList()
        {
            Types = new List<CharacterClassType>();
        }

        public List<CharacterClassType> Types { get; private set; }
    }

    /// <summary>
    /// Holds the concrete rolled requirements and progress of one mission; Id is the task's
    /// DatabaseId, which the Mission(MissionParameters) constructor uses to find the task again.
    /// </summary>
    [Serializable]
    public class MissionParameters
    {
        public MissionParameters(int id)
        {
            Id = id;
        }
        #region getters and fields

        public int Id { get; private set; }
        
        public void AddRequiredPlayerType(CharacterClassType type)
        {
            RequiredPlayerTypes.Types.Add(type);
        }

        public void AddRequiredOpponentType(CharacterClassType type)
        {
            RequiredOpponentTypes.Types.Add(type);
        }

        /// <summary>
        /// Filled with zero, one or two classes by Mission.AddPlayerRequiredClasses; the text
        /// placeholders read Types[0] and Types[1].
        /// </summary>
        public RequiredPlayerTypesList RequiredPlayerTypes = new RequiredPlayerTypesList();

        public RequiredPlayerTypesList RequiredOpponentTypes = new RequiredPlayerTypesList();

        /// <summary>
        /// CardType.Any makes IsCardTypeParamCorresponding accept every card type.
        /// </summary>
        public CardType RequiredCardType;

        public GameMode RequiredGameMode { get; set; }
        
        public int GoalValue { get; private set; }
        
        /// <summary>
        /// Progress toward GoalValue; Mission.IncreaseCompletionValue sets it to exactly GoalValue
        /// once the goal is reached.
        /// </summary>
        public int CompletionCounter { get; private set; }
        
        public RewardParameters Reward { get; private set; }

        #endregion
        #region regular interface functions
        public void AddReward(RewardParameters reward)
        {
            Reward = reward;
        }
        public void SetGoalValue(int goalValue)
        {
            GoalValue = goalValue;
        }

        public void SetCompletionCounter(int newVal)
        {
            CompletionCounter = newVal;
        }
        #endregion
    }

    /// <summary>
    /// Sent with MissionCompleted; Mission.IncreaseCompletionValue fills only MissionId, so Actor
    /// keeps its default there.
    /// </summary>
    public class MissionCompletedArgs : EventArgs
    {
        public MissionCompletedArgs()
        {
        }

        public int MissionId { get; set; }

        public ActorType Actor { get; set; }
    }

    public class Mission
    {
        /// <summary>
        /// Task definition from the database: holds TaskParameters, RewardList and the DatabaseId
        /// that also serves as the localization key.
        /// </summary>
        private TaskHolder _missonInfos;
        private MissionParameters _missionParameters;
        /// <summary>
        /// Source for the card type, game mode, goal range and reward rolls; only the TaskHolder
        /// constructor creates it, since the MissionParameters path restores already rolled values
        /// and draws nothing.
        /// </summary>
        private System.Random _randomSeed;
        public event EventHandler<MissionCompletedArgs> MissionCompleted;

        /// <summary>
        /// Restores a mission from saved parameters; nothing is rolled again and the task info is
        /// found by the parameters' Id.
        /// </summary>
        public Mission(MissionParameters missionParameter)
        {
            _missionParameters = missionParameter;
            _missonInfos = Globals.TasksDatabase.FindTask(missionParameter.Id);
        }

        /// <summary>
        /// Creates a fresh mission from task info; the random source must exist before
        /// FillMissionParametersFromHolder because every roll there draws from it.
        /// </summary>
        public Mission(TaskHolder missionInfos)
        {
            _missonInfos = missionInfos;
            _randomSeed = new System.Random();
            FillMissionParametersFromHolder();
        }

        /// <summary>
        /// Gets MissionInfos
        /// </summary>
        public TaskHolder MissionInfos { get { return _missonInfos; } }

        public MissionParameters MissionParameters { get { return _missionParameters; } }

        /// <summary>
        /// Gets the value of Counter
        /// </summary>
        public int CompletionCounter { get { return _missionParameters.CompletionCounter; } }

        /// <summary>
        /// Gets the mission completion state
        /// </summary>
        public bool IsComplete
        {
            get
            {
                // Example: GoalValue 30 and counter 30 gives true; a counter of 29 gives false.
                return CompletionCounter >= _missionParameters.GoalValue;
            }
        }

        public bool IsEndGameMission
        {
            get
            {
                // A mission counts as end-game when its goal is playing or winning a game, that
                // is, when the goal type is PlayGame or WinGame.
                TaskParametersHolder taskParams = _missonInfos.TaskParameters;
                return taskParams.GoalType == TaskGoalType.PlayGame ||
                       taskParams.GoalType == TaskGoalType.WinGame;
            }
        }

        protected virtual void OnMissionCompleted(MissionCompletedArgs e)
        {
            // Checks for subscribers before invoking, so a mission with no listeners raises
            // nothing and does not throw.
            if (MissionCompleted != null)
            {
                MissionCompleted(this, e);
            }
        }

        /// <summary>
        /// Adds the delta, then clamps to GoalValue and raises the event if the goal is reached.
        /// Example: goal 50, counter 45, update 10 gives 55, which is clamped to 50 and fires the
        /// event. A later call with 0 fires again because the counter still equals the goal.
        /// Negative updates lower the counter with no floor.
        /// </summary>
        public void IncreaseCompletionValue(int completionUpdate)
        {
            _missionParameters.SetCompletionCounter(_missionParameters.CompletionCounter + completionUpdate);
            if (IsComplete)
            {
                _missionParameters.SetCompletionCounter(_missionParameters.GoalValue);
                OnMissionCompleted(new MissionCompletedArgs() { MissionId = MissionInfos.DatabaseId});
            }
        }

        /// <summary>
        /// Replaces any existing parameters with a fresh set for the task's DatabaseId, so the
        /// counter restarts at 0. Requirements are computed first. One reward is then picked from
        /// RewardList by weight and turned into concrete values using the same random source.
        /// </summary>
        public void FillMissionParametersFromHolder()
        {
            _missionParameters = new MissionParameters(MissionInfos.DatabaseId);
            ComputeMissionParametersFromHolder();

            TaskRewardParameterHolder rewardParamHolder = RewardManager.GetRandomWeightReward(MissionInfos.RewardList);
            _missionParameters.AddReward(RewardManager.ComputeRewardParametersFromRewardHolder(rewardParamHolder, _randomSeed));
        }

        private void ComputeMissionParametersFromHolder()
        {
            // Each step writes a separate field of _missionParameters; their order only changes
            // the sequence of draws from _randomSeed (card type, then game mode, then goal).
            TaskParametersHolder taskParameters = _missonInfos.TaskParameters;
            AddPlayerRequiredClasses(taskParameters);
            ComputeRequiredCardType(taskParameters);
            AddOpponentRequiredClasses(taskParameters);
            ComputeRequiredGameMode(taskParameters);
            ComputeGoalValue(taskParameters);
        }

        private void AddPlayerRequiredClasses(TaskParametersHolder taskParameters)
        {
            // None adds nothing, leaving Types empty so any player class matches.
            if(taskParameters.PlayerTaskClassType == TaskParametersHolder.TaskClassType.None)
            {
                return;
            }
            if (taskParameters.PlayerTaskClassType == TaskParametersHolder.TaskClassType.SpecifiedClass)
            {
                _missionParameters.AddRequiredPlayerType(taskParameters.RequiredPlayerType);
            }
            else if (taskParameters.PlayerTaskClassType == TaskParametersHolder.TaskClassType.Random)
            {
                _missionParameters.AddRequiredPlayerType(Globals.CharacterClassesDatabase.GetRandomPlayableClass());
            }
            else if (taskParameters.PlayerTaskClassType == TaskParametersHolder.TaskClassType.Random2)
            {
                // The second class is drawn as other than the first, so {player_first_character}
                // and {player_second_character} resolve to two different classes.
                CharacterClassType firstClass = Globals.CharacterClassesDatabase.GetRandomPlayableClass();
                CharacterClassType secondClass = Globals.CharacterClassesDatabase.GetRandomPlayableClassOtherThan(firstClass);
                _missionParameters.AddRequiredPlayerType(firstClass);
                _missionParameters.AddRequiredPlayerType(secondClass);
            }
        }

        private void ComputeRequiredCardType(TaskParametersHolder taskParameters)
        {
            if (taskParameters.CardType == TaskParametersHolder.TaskCardType.None)
            {
                _missionParameters.RequiredCardType = CardType.Any;
            }
            else if (taskParameters.CardType == TaskParametersHolder.TaskCardType.SpecifiedType)
            {
                _missionParameters.RequiredCardType = taskParameters.RequiredCardType;
            }
            else if (taskParameters.CardType == TaskParametersHolder.TaskCardType.Random)
            {
                // Next(0, 4) returns 0 to 3, cast directly to CardType.
                _missionParameters.RequiredCardType = (CardType)_randomSeed.Next(0, 4);
            }
        }

        private void AddOpponentRequiredClasses(TaskParametersHolder taskParameters)
        {
            // Same rules as for the player: None leaves the list empty, and Random2 adds two
            // distinct classes.
            if(taskParameters.OpponentTaskClassType == TaskParametersHolder.TaskClassType.None)
            {
                return;
            }
            if (taskParameters.OpponentTaskClassType == TaskParametersHolder.TaskClassType.SpecifiedClass)
            {
                _missionParameters.AddRequiredOpponentType(taskParameters.RequiredOpponentType);
            }
            else if (taskParameters.OpponentTaskClassType == TaskParametersHolder.TaskClassType.Random)
            {
                _missionParameters.AddRequiredOpponentType(Globals.CharacterClassesDatabase.GetRandomPlayableClass());
            }
            else if (taskParameters.OpponentTaskClassType == TaskParametersHolder.TaskClassType.Random2)
            {
                CharacterClassType firstClass = Globals.CharacterClassesDatabase.GetRandomPlayableClass();
                CharacterClassType secondClass = Globals.CharacterClassesDatabase.GetRandomPlayableClassOtherThan(firstClass);
                _missionParameters.AddRequiredOpponentType(firstClass);
                _missionParameters.AddRequiredOpponentType(secondClass);
            }
        }

        private void ComputeRequiredGameMode(TaskParametersHolder taskParameters)
        {
            if (taskParameters.GameModeType == TaskParametersHolder.TaskGameModeType.None)
            {
                // With None the stored mode is BasicPractice. IsGameModeParamCorresponding checks
                // the holder's None and accepts any mode, so this value only feeds the {game_mode}
                // placeholder.
                _missionParameters.RequiredGameMode = GameMode.BasicPractice;
            }
            else if (taskParameters.GameModeType == TaskParametersHolder.TaskGameModeType.SpecifiedMode)
            {
                _missionParameters.RequiredGameMode = taskParameters.RequiredGameMode;
            }
            else if (taskParameters.GameModeType == TaskParametersHolder.TaskGameModeType.Random)
            {
                // Next(0, 6) returns 0 to 5, cast directly to GameMode.
                _missionParameters.RequiredGameMode = (GameMode)_randomSeed.Next(0, 6);
            }
        }

        private void ComputeGoalValue(TaskParametersHolder taskParameters)
        {
            int goal;
            switch (taskParameters.ValueType)
            {
                case TaskParametersHolder.TaskValueType.SingleValue:
                    goal = taskParameters.MinValue;
                    break;
                case TaskParametersHolder.TaskValueType.Range:
                    // Next's upper bound is exclusive, hence the + 1: MinValue 20 and MaxValue 40
                    // give any goal from 20 to 40 inclusive.
                    goal = _randomSeed.Next(taskParameters.MinValue, taskParameters.MaxValue + 1);
                    break;
                default:
                    goal = taskParameters.MinValue;
                    break;
            }

            if (taskParameters.GoalType == TaskGoalType.MoveOverSpaces ||
                taskParameters.GoalType == TaskGoalType.InflictHits ||
                taskParameters.GoalType == TaskGoalType.Backstab ||
                taskParameters.GoalType == TaskGoalType.CornerAttack ||
                taskParameters.GoalType == TaskGoalType.MeleeAtack ||
                taskParameters.GoalType == TaskGoalType.DistanceAttack)
            {
                // Rounds movement and attack goals to a multiple of 10, e.g. 27 / 10f = 2.7 rounds
                // to 3, giving 30. Math.Round rounds halves to even, so 25 gives 20 while 35 gives
                // 40.
                goal = (int)Math.Round(goal / 10f) * 10;
            }

            _missionParameters.SetGoalValue(goal);
        }

        /// <summary>
        /// Loads the localized task description and replaces each placeholder that appears with its
        /// rolled value. A placeholder is only resolved when present, but a text naming a second
        /// class needs two entries in that list, or Types[1] throws ArgumentOutOfRangeException.
        /// </summary>
        public string ComputeMissionDecription()
        {
            string str1 = Strings.GetLocalizedTaskDescription(this.MissionInfos.DatabaseId);

            if (str1.Contains("{player_first_character}"))
                str1 = str1.Replace("{player_first_character}", Strings.GetCharacterClassLocalizedName(this.MissionParameters.RequiredPlayerTypes.Types[0]));

            if (str1.Contains("{player_second_character}"))
                str1 = str1.Replace("{player_second_character}", Strings.GetCharacterClassLocalizedName(this.MissionParameters.RequiredPlayerTypes.Types[1]));

            if (str1.Contains("{opponent_first_character}"))
                str1 = str1.Replace("{opponent_first_character}", Strings.GetCharacterClassLocalizedName(this.MissionParameters.RequiredOpponentTypes.Types[0]));

            if (str1.Contains("{opponent_second_character}"))
                str1 = str1.Replace("{opponent_second_character}", Strings.GetCharacterClassLocalizedName(this.MissionParameters.RequiredOpponentTypes.Types[1]));

            if (str1.Contains("{card_type}"))
                str1 = str1.Replace("{card_type}", Strings.GetCardTypeLocalizedName(this.MissionParameters.RequiredCardType));

            if (str1.Contains("{game_mode}"))
                str1 = str1.Replace("{game_mode}", Strings.GetGameModeLocalizedName(this.MissionParameters.RequiredGameMode));

            if (str1.Contains("{value}"))
                str1 = str1.Replace("{value}", this.MissionParameters.GoalValue.ToString());

            return str1;
        }

        /// <summary>
        /// Same substitution as the description, applied to the localized reward-screen title for
        /// this task.
        /// </summary>
        public string ComputeMissionTitle()
        {
            string str1 = Strings.GetLocalizedRewardScreenTitle(this.MissionInfos.DatabaseId);

            if (str1.Contains("{player_first_character}"))
                str1 = str1.Replace("{player_first_character}", Strings.GetCharacterClassLocalizedName(this.MissionParameters.RequiredPlayerTypes.Types[0]));

            if (str1.Contains("{player_second_character}"))
                str1 = str1.Replace("{player_second_character}", Strings.GetCharacterClassLocalizedName(this.MissionParameters.RequiredPlayerTypes.Types[1]));

            if (str1.Contains("{opponent_first_character}"))
                str1 = str1.Replace("{opponent_first_character}", Strings.GetCharacterClassLocalizedName(this.MissionParameters.RequiredOpponentTypes.Types[0]));

            if (str1.Contains("{opponent_second_character}"))
                str1 = str1.Replace("{opponent_second_character}", Strings.GetCharacterClassLocalizedName(this.MissionParameters.RequiredOpponentTypes.Types[1]));

            if (str1.Contains("{card_type}"))
                str1 = str1.Replace("{card_type}", Strings.GetCardTypeLocalizedName(this.MissionParameters.RequiredCardType));

            if (str1.Contains("{game_mode}"))
                str1 = str1.Replace("{game_mode}", Strings.GetGameModeLocalizedName(this.MissionParameters.RequiredGameMode));

            if (str1.Contains("{value}"))
                str1 = str1.Replace("{value}", this.MissionParameters.GoalValue.ToString());

            return str1;
        }

        /// <summary>
        /// All three checks must pass and the first failure returns false; card type is matched
        /// separately through IsCardTypeParamCorresponding.
        /// </summary>
        public bool AreParametersFullfilled(GameMode gameMode, CharacterClassType playerClass, CharacterClassType opponentClass)
        {
            if (!IsPlayerClassParamCorresponding(playerClass))
                return false;

            if (!IsOpponentClassParamCorresponding(opponentClass))
                return false;

            if (!IsGameModeParamCorresponding(gameMode))
                return false;

            return true;
        }

        /// <summary>
        /// An empty list accepts any class; otherwise the class must be in the list, so with two
        /// rolled classes either one matches.
        /// </summary>
        private bool IsPlayerClassParamCorresponding(CharacterClassType playerClass)
        {
            if (this.MissionParameters.RequiredPlayerTypes.Types.Count == 0)
                return true;

            if (this.MissionParameters.RequiredPlayerTypes.Types.Contains(playerClass))
                return true;

            return false;
        }

        /// <summary>
        /// Same rule as for the player: an empty list accepts any opponent; otherwise the opponent
        /// must be in the list.
        /// </summary>
        private bool IsOpponentClassParamCorresponding(CharacterClassType opponentClass)
        {
            if (this.MissionParameters.RequiredOpponentTypes.Types.Count == 0)
                return true;

            if (this.MissionParameters.RequiredOpponentTypes.Types.Contains(opponentClass))
                return true;

            return false;
        }

        /// <summary>
        /// The no-restriction case is read from the holder's GameModeType, not the stored mode,
        /// because None still stores BasicPractice.
        /// </summary>
        private bool IsGameModeParamCorresponding(GameMode gameMode)
        {
            if (this.MissionInfos.TaskParameters.GameModeType == TaskParametersHolder.TaskGameModeType.None)
                return true;

            if (this.MissionParameters.RequiredGameMode == gameMode)
                return true;

            return false;
        }

        /// <summary>
        /// Any accepts every type; otherwise only an exact match passes.
        /// </summary>
        public bool IsCardTypeParamCorresponding(CardType type)
        {
            if (this.MissionParameters.RequiredCardType == CardType.Any || type == this.MissionParameters.RequiredCardType)
                return true;

            return false;
        }
    }
}
