/*
 * Payload sent with a victory reward: time in game, currency levels, boosts, victories that day,
 * the award given and the first connection time.
 */
using System;

namespace Assets.Scripts.NetworkClasses
{
    public class VictoryAwardData : CustomTrackingEventData
    {
        public int TimeInGame;
        public int MaxCurrency;
        public int CurrentCurrency;
        public int BoostNb;
        public string FirstConnection;
        public int VictoriesThisDay;
        public int Award;

        public VictoryAwardData(int TimeInGame, int MaxCurrency, int CurrentCurrency, int BoostNb, DateTime FirstConnection, int VictoriesThisDay, int Award)
        {
            this.TimeInGame = TimeInGame;
            this.MaxCurrency = MaxCurrency;
            this.CurrentCurrency = CurrentCurrency;
            this.BoostNb = BoostNb;
            // The DateTime becomes text here, so the field holds a string; the T and Z are copied
            // literally and no time zone conversion takes place.
            this.FirstConnection = FirstConnection.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            this.VictoriesThisDay = VictoriesThisDay;
            this.Award = Award;
        }
    }
}
