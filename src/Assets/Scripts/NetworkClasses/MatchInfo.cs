/*
 * Serializable event payload describing a match to start: the local player's name and class, the
 * opponent's name, deck, type, rank, position and class, a tutorial flag, and the arena, which
 * defaults to Statue.
 */
using System;
using Assets.Scripts.DataHolders;
namespace Assets.Scripts.NetworkClasses
{
	[Serializable]
	public class MatchInfo : EventArgs
	{
		public string LocalPlayerName;

		public CharacterClassType LocalPlayerCharacterClass;

		public string OpponentName;

		public string OpponentDeckId;
        public string OpponentType;
		public int OpponentRank;

		public int OpponentPosition;

		public CharacterClassType OpponentCharacterClass;

		public bool IsTutorial;
		
		public EArena Arena;

		public MatchInfo()
		{
			Arena = EArena.Statue;
		}
	}
}
