/*
 * Asks to play the card with session id CardId from hand. Validate returns the first failing
 * check: base validation, the sender being active, the card being in the target player's hand, and
 * the card being in the session's playable list. A card missing from that list is always reported
 * as NotEnoughEnergyToPlayCard, whatever excluded it.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts
{
    [Serializable]
    public class PlayCardCommand : PlayerGameCommand
    {
        [FullSerializer.fsProperty]
        [SerializeField]
        private int _cardId;

        public PlayCardCommand()
        {
        }


        public int CardId
        {
            get { return  _cardId ; }
            set { _cardId = value; }
        }
        

        public override CommandValidity Validate(GameSession gameSession)
        {
            CommandValidity validityServer = base.Validate(gameSession);
            if (validityServer != CommandValidity.Valid)
            {
                return validityServer;
            }

            // Check player is active
            if (!(gameSession.IsActivePlayer(_sender)))
            {
                return CommandValidity.PlayerIsNotActive;
            }

            // Check cards in hand 
            Card cardInHand = null;
            try
            {
                // First throws when no card matches, and the catch below turns that into
                // CardNotInHand.
                cardInHand = gameSession.GetHand(_actualTargetPlayer).First(card => card.SessionId == CardId);
            }
            catch ( Exception)
            {
                return CommandValidity.CardNotInHand;
            }
            if (cardInHand == null)
            {
                return CommandValidity.CardNotInHand;
            }

            // Check card is playable ( due to cost )
            var playableCards = gameSession.GetPlayableCards(_actualTargetPlayer);
            if (! playableCards.Contains(cardInHand))
            {
                return CommandValidity.NotEnoughEnergyToPlayCard;
            }

            return CommandValidity.Valid;
        }
    
    }
}
