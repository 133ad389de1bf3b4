/*
 * Settles a finished two-player match and reports one result per player. Execute stores the
 * winner, both classes, the loss cause and both remaining life point counts in fields. It then
 * builds new result objects for Player1 (profile A) and Player2 (profile B), marks the winner's as
 * a win and the other as a loss, and raises the session's result event for each. During a tutorial
 * game that has never been finished, profile A's result also gets XP and level data, and the
 * tutorial mission end is sent to the client profile session. Dispose disposes both profiles taken
 * from the session.
 */
using System;
using Assets.Scripts.DataHolders;
using Assets.Scripts.Missions;
using UnityEngine;
using CharacterClassType = Assets.Scripts.DataHolders.CharacterClassType;

namespace Assets.Scripts.NetworkClasses
{
    public class GameEndProcessor
    {
        private const int MaxRetryCount = 3;

        private NodeSession _ns;
        private NodeProfile _profileA;
        private NodeProfile _profileB;
        private readonly MissionManager _missionManagerA;
        private readonly MissionManager _missionManagerB;

        private ActorType _winner;
        private CharacterClassType _winnerClass;
        private CharacterClassType _loserClass;
        private GameLostCause _gameLostCause;
        private int _winnerRemainingLifePoints;
        private int _loserRemainingLifePoints;
        private GameResultInfos _profileAGameResults;
        private GameResultInfos _profileBGameResults;
        private NodeProfileHistoryGame _historyGameA;
        private NodeProfileHistoryGame _historyGameB;

        /// <summary>
        /// Profiles and mission managers are read once here, so later changes to the session's
        /// properties are not seen.
        /// </summary>
        public GameEndProcessor(NodeSession ns)
        {
            _ns = ns;
            _profileA = ns.ProfileA;
            _profileB = ns.ProfileB;
            _missionManagerA = ns.MissionManagerA;
            _missionManagerB = ns.MissionManagerB;
        }

        /// <summary>
        /// Execute must run first: before it the result fields are null. Player1 selects profile
        /// A's results, and any other winner value selects profile B's.
        /// </summary>
        GameResultInfos WinnerGameResults 
        {
            get { return (_winner == ActorType.Player1) ? _profileAGameResults : _profileBGameResults; }
        }

        /// <summary>
        /// Mirror of WinnerGameResults, so a Player1 win makes profile B the loser.
        /// </summary>
        GameResultInfos LoserGameResults
        {
            get { return (_winner == ActorType.Player1) ? _profileBGameResults : _profileAGameResults; }
        }

        /// <summary>
        /// The null checks make a second call do nothing to the profiles.
        /// </summary>
        public void Dispose()
        {
            _ns = null;
            if (_profileA != null)
            {
                _profileA.Dispose();
                _profileA = null;
            }
            if (_profileB != null)
            {
                _profileB.Dispose();
                _profileB = null;
            }
            _profileAGameResults = null;
            _profileBGameResults = null;
            _historyGameA = null;
            _historyGameB = null;
        }

        public void Execute(ActorType winner, CharacterClassType winnerClass, CharacterClassType loserClass, GameLostCause gameLostCause, int winnerRemainingLifePoints, int loserRemainingLifePoints)
        {
            _winner = winner;
            _winnerClass = winnerClass;
            _loserClass = loserClass;
            _gameLostCause = gameLostCause;
            _winnerRemainingLifePoints = winnerRemainingLifePoints;
            _loserRemainingLifePoints = loserRemainingLifePoints;
            UpdatePlayersDataBasedOnGameResolution();
        }

        private void UpdatePlayersDataBasedOnGameResolutionInLocal()
        {
            WinnerGameResults.Result = GameResult.Win;
            LoserGameResults.Result = GameResult.Lose;

            // This block always reads profile A's (Player1's) results, whoever won the match.
            if (Menu.IsTutorialGame() && !Menu.ClientProfileSession.HasFinishedTutorialOnce)
            {
                var gameResults = _profileAGameResults;
                var playerHasWon = gameResults.Result == GameResult.Win;
                if (playerHasWon)
                {
                    // Seeds the before-game level and XP of the winner class from the menu,
                    // because ComputeNewLevelAndXp reads BeforeGameXpInfos.
                    FillPlayerXpInfos(gameResults.BeforeGameXpInfos, true);
                    ComputeNewLevelAndXp(gameResults, true, false);
                    FillPlayerLevelRewardOnClient(gameResults, true);

                    // A value of -1 means no level-up reward applies, so nothing is collected.
                    if (gameResults.LevelUpRewardId != -1)
                    {
                        var collectLevelRewardProfileCommand = new CollectLevelRewardProfileCommand { LevelUpRewardId = gameResults.LevelUpRewardId };
                        Menu.ClientProfileSession.RequestProfileCommand(collectLevelRewardProfileCommand, LevelRewardCollectedHandler);
                    }
                }
                else
                {
                    // On a loss no XP is awarded: only the loser class's current level and XP are
                    // written into the after-game infos sent below.
                    FillPlayerXpInfos(gameResults.AfterGameXpInfos, false);
                }

                // Sent for a win or a loss; after a win its XpInfos holds the newly computed level
                // and XP.
                var notifyTutorialMissionEndProfileCommand = new NotifyTutorialMissionEndProfileCommand
                {
                    MissionIndex = Menu.CurrentTutorialMissionStartedArgs.MissionNumber,
                    Result = gameResults.Result,
                    XpInfos = gameResults.AfterGameXpInfos
                };
                Menu.ClientProfileSession.RequestProfileCommand(notifyTutorialMissionEndProfileCommand, TutorialMissionEndModified);
            }

            // Notify end of game
            _ns.OnGameResultAvailable(new GameResultArgs { Infos = WinnerGameResults });
            // Raised after the winner's event, so listeners get the loser's result second.
            _ns.OnGameResultAvailable(new GameResultArgs { Infos = LoserGameResults });
        }

        /// <summary>
        /// Failures are only logged, and the end-of-game flow goes on.
        /// </summary>
        private void LevelRewardCollectedHandler(object sender, NodeProfileEventArgs e)
        {
            if (e.success == false)
            {
                Debug.LogError(e.errorCode + ": " + e.errorMessage);
            }
        }

        /// <summary>
        /// Level and XpInLevel are indexed by the class enum's integer value, so each array needs
        /// an entry for every class id.
        /// </summary>
        private void FillPlayerXpInfos(PlayerXpAndLevelInfos infos, bool hasWon)
        {
            var characterClass = hasWon ? _winnerClass : _loserClass;
            var characterClassId = (int)characterClass;
            infos.Level[characterClassId] = Menu.GetLevelOfClass(characterClass);
            infos.XpInLevel[characterClassId] = Menu.GetXpInLevelOfClass(characterClass);
        }

        private void TutorialMissionEndModified(object sender, NodeProfileEventArgs e)
        {
            if (e.success == false)
            {
                Debug.LogError(e.errorCode + ": " + e.errorMessage);
            }
        }

        /// <summary>
        /// Builds two after-game records, one with the raw won XP and one with the bonus. Both
        /// start as full copies of the before-game arrays, so only the played class's entry
        /// changes.
        /// </summary>
        private void ComputeNewLevelAndXp(GameResultInfos playerResults, bool hasWon, bool isVip)
        {
            var playersXpAndLevelInfos = playerResults.AfterGameXpInfos;
            var playersXpAndLevelInfosWithoutBonus = playerResults.AfterGameXpInfosWithoutBonus;
            var characterClassIndex = (int)(hasWon ? _winnerClass : _loserClass);
            var currentLevel = playerResults.BeforeGameXpInfos.Level[characterClassIndex];
            var currentXp = playerResults.BeforeGameXpInfos.XpInLevel[characterClassIndex];
            var currentGlobalXp = playerResults.BeforeGameXpInfos.GlobalXp[characterClassIndex];

            // Calculate the won XP
            var wonXp = CalculateWonXp(currentLevel, hasWon);
            // The VIP bonus multiplies by 1.5 and rounds up: 37 XP becomes 55.5, then 56.
            var wonXpBonus = isVip ? (int)Math.Ceiling(wonXp * 1.5f) : wonXp;
            Debug.Log("Character gained " + wonXpBonus + " xp !");
            
            // Copy all the values from the past to the new arguments
            Array.Copy(playerResults.BeforeGameXpInfos.GlobalXp, playersXpAndLevelInfosWithoutBonus.GlobalXp, playerResults.BeforeGameXpInfos.GlobalXp.Length);
            Array.Copy(playerResults.BeforeGameXpInfos.XpInLevel, playersXpAndLevelInfosWithoutBonus.XpInLevel, playerResults.BeforeGameXpInfos.XpInLevel.Length);
            Array.Copy(playerResults.BeforeGameXpInfos.Level, playersXpAndLevelInfosWithoutBonus.Level, playerResults.BeforeGameXpInfos.Level.Length);
            Array.Copy(playerResults.BeforeGameXpInfos.GlobalXp, playersXpAndLevelInfos.GlobalXp, playerResults.BeforeGameXpInfos.GlobalXp.Length);
            Array.Copy(playerResults.BeforeGameXpInfos.XpInLevel, playersXpAndLevelInfos.XpInLevel, playerResults.BeforeGameXpInfos.XpInLevel.Length);
            Array.Copy(playerResults.BeforeGameXpInfos.Level, playersXpAndLevelInfos.Level, playerResults.BeforeGameXpInfos.Level.Length);

            // The record without the bonus gets raw XP, and the main record gets the bonus amount.
            // These are equal when isVip is false.
            SetXpandLevelInfo(playersXpAndLevelInfosWithoutBonus, characterClassIndex, currentGlobalXp, wonXp, currentXp, currentLevel);
            SetXpandLevelInfo(playersXpAndLevelInfos, characterClassIndex, currentGlobalXp, wonXpBonus, currentXp, currentLevel);
        }

        /// <summary>
        /// Adds the won XP to the class's global and in-level totals, then allows at most one
        /// level-up per call.
        /// </summary>
        static void SetXpandLevelInfo(PlayerXpAndLevelInfos playerXpAndLevelInfos,int classeId, int currentGlobalXp,
            int wonXp, int currentXp, int currentLevel)
        {
            
            playerXpAndLevelInfos.GlobalXp[classeId] = currentGlobalXp + wonXp;
            playerXpAndLevelInfos.XpInLevel[classeId] = currentXp + wonXp;
            playerXpAndLevelInfos.Level[classeId] = currentLevel;

            // This threshold comes from the level before the game and is used both for the
            // level-up and for the clamp below.
            var levelUp = Globals.XpNeedToLevelUp(currentLevel);
            Debug.Log("XP need to level up : " + levelUp);

            // Increase level
            if (playerXpAndLevelInfos.XpInLevel[classeId] >= levelUp)
            {
                playerXpAndLevelInfos.Level[classeId]++;
                playerXpAndLevelInfos.XpInLevel[classeId] -= levelUp;
                Debug.Log("Character has level up !");
                Debug.Log("Character level :" + playerXpAndLevelInfos.Level[classeId]);
            }

            // Cap level
            if (playerXpAndLevelInfos.Level[classeId] > 50)
            {
                Debug.Log("Character leveled to max. Resetting to max level.");
                playerXpAndLevelInfos.Level[classeId] = 50;

                // need to clamp number
                if (playerXpAndLevelInfos.XpInLevel[classeId] >= levelUp)
                {
                    playerXpAndLevelInfos.XpInLevel[classeId] = levelUp - 1;
                }
            }
        }

        /// <summary>
        /// The winner's base is 45 minus the loser's remaining life points. The loser's base is 25
        /// minus the winner's remaining life points. Nothing clamps the result.
        /// </summary>
        private int CalculateWonXp(int currentLevel, bool hasWon)
        {
            // Base win xp
            int wonSolde;
            wonSolde = hasWon ? 45 - _loserRemainingLifePoints : 25 - _winnerRemainingLifePoints;

            // Bonus xp
            switch (currentLevel)
            {
                case 1:
                    wonSolde += 20;
                    break;
                case 2:
                    wonSolde += 15;
                    break;
                case 3:
                    wonSolde += 8;
                    break;
                case 4:
                    wonSolde += 6;
                    break;
                case 5:
                    wonSolde += 3;
                    break;
            }

            return wonSolde;
        }

        /// <summary>
        /// Asks RewardManager for the LevelUp task's reward id for this result and class. The
        /// caller checks it against -1.
        /// </summary>
        private void FillPlayerLevelRewardOnClient(GameResultInfos result, bool hasWon)
        {
            var playerClass = hasWon ? _winnerClass : _loserClass;

            result.LevelUpRewardId = RewardManager.GetRewardId(TaskType.LevelUp, result, playerClass);
        }

        /// <summary>
        /// New result objects are built on every call, so earlier results are not reused. Both
        /// players' results share the same loss cause.
        /// </summary>
        private void UpdatePlayersDataBasedOnGameResolution()
        {
            _profileAGameResults = new GameResultInfos { Player = ActorType.Player1, Cause = _gameLostCause };
            _profileBGameResults = new GameResultInfos { Player = ActorType.Player2, Cause = _gameLostCause };

            _historyGameA = new NodeProfileHistoryGame();
            _historyGameB = new NodeProfileHistoryGame();

            UpdatePlayersDataBasedOnGameResolutionInLocal();
        }
    }
}
