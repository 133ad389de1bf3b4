/*
 * Builds the client-side session: after the base constructor runs, it fills the two game zones
 * with IncompleteGameZone objects, one per player, using the inherited characters and card
 * factory, and then starts listening to gameplay events.
 */
using Assets.Scripts.DataHolders;

#region Using Directives

#endregion

namespace Assets.Scripts
{
    public class ClientGameSession : GameSession
    {
        #region constructors

        public ClientGameSession(int sessionId) : base(sessionId)
        {
            // Zone 0 goes with Player1 and zone 1 with Player2, each paired with the character at
            // the same index; event listening starts only once both zones exist.
            _gameZones = new GameZone[2]; _gameZones[0] = new IncompleteGameZone(sessionId,
                                                                       ActorType.Player1,
                                                                       _characters[0],
                                                                       _cardFactory);
            _gameZones[1] = new IncompleteGameZone(sessionId,
                                                   ActorType.Player2,
                                                   _characters[1],
                                                   _cardFactory); ListenGameplayEvents();
        }
        #endregion
    }
}
