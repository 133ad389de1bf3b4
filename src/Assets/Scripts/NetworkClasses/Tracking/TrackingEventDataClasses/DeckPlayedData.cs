/*
 * Payload recording one deck's use in a game: game and deck ids, season, version, game type,
 * result, turn order and the played cards packed into one string.
 */
namespace Assets.Scripts.NetworkClasses
{
    public class DeckPlayedData : CustomTrackingEventData
    {
        public string GameId { get; set; }
        public int season { get; set; }  
        public string gameVersion { get; set; }
        public int GameType { get; set; }
        public string DeckId { get; set; }
        public bool IsWinner { get; set; }
        public bool HasPlayedFirst { get; set; }
        public string CardsPlayed { get; set; }
    }
}
