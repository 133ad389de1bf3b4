/*
 * End-of-game payload for a PvP match: ids for the game, both decks and the opponent type, the
 * outcome and end reason, rank and Elo, and per-game counters for turns, healing, guards, status
 * effects, armor, moves, cards and attacks. Every field is a plain settable property with no
 * checks, so values arrive exactly as the caller computes them.
 */
namespace Assets.Scripts.NetworkClasses
{
    public class PvPRecapData : CustomTrackingEventData
    {
        public string GameId { get; set; }
        public int Season { get; set; }
        /// <summary>
        /// The lower-case first letter stays as it stands; renaming it changes the member name a
        /// reflection-based serializer would see.
        /// </summary>
        public string gameVersion { get; set; }
        public int GameType { get; set; }
        public string DeckId { get; set; }
        public string OpponentDeckId { get; set; }
        public string OpponentType { get; set; }
        public bool HasPlayedFirst { get; set; }
        public bool IsWinner { get; set; }
        public int EndReason { get; set; }
        public int Rank { get; set; }
        public int Elo { get; set; }
        public int HitPointsLeft { get; set; }
        public int EndTurnNb { get; set; }
        public int GameLength { get; set; }
        public int Class { get; set; }
        public int Fury { get; set; }
        public int FuryNb { get; set; }
        public int TotHeal { get; set; }
        public int TotalNbOfAttNullified { get; set; }
        public int TotalNbOfGuard { get; set; }
        public int Confused { get; set; }
        public int Moonsicked { get; set; }
        public int Poisoned { get; set; }
        public int Cursed { get; set; }
        public int Frozen { get; set; }
        public int ArmorGain { get; set; }
        public int Mitigation { get; set; }
        public int BackstabNb { get; set; }
        public int TotalNbOfMoves { get; set; }
        public int TotNbUnspentMoves { get; set; }
        public int CardPlayedNb { get; set; }
        public int TrapActivatedNb { get; set; }
        public float AvgAttRange { get; set; }
        public int MaxAttNb { get; set; }
        public int AttNb { get; set; }
    }
}
