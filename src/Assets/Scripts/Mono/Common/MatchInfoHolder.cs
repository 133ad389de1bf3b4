/*
 * Component that holds a MatchInfo and exposes its arena, classes, names and opponent rank through
 * read-only properties. Each getter reads the current _matchInfo, so the values reflect whatever
 * was last assigned through the write-only Info setter.
 */
using Assets.Scripts.DataHolders;
using Assets.Scripts.NetworkClasses;
using UnityEngine;

namespace Assets.Scripts.Mono.Common
{
    public class MatchInfoHolder : MonoBehaviour
    {
        [SerializeField]
        private MatchInfo _matchInfo;

        public MatchInfo Info { set { _matchInfo = value; } }
        public EArena Arena { get { return _matchInfo.Arena; } }

        #region Classes
        public CharacterClassType PlayerClass { get { return _matchInfo.LocalPlayerCharacterClass; } }
        public CharacterClassType OpponentClass { get { return _matchInfo.OpponentCharacterClass; } }
        /// <summary>
        /// Passing true selects the local player's class; false selects the opponent's.
        /// </summary>
        public CharacterClassType GetClass(bool local) { return local ? PlayerClass : OpponentClass; }
        #endregion

        #region Names
        public string PlayerName { get { return _matchInfo.LocalPlayerName; } }
        public string OpponentName { get { return _matchInfo.OpponentName; } }
        #endregion

        #region Rank
        public int OpponentRank { get { return _matchInfo.OpponentRank; } }
        public int OpponentPosition { get { return _matchInfo.OpponentPosition; } }
        #endregion
    }
}
