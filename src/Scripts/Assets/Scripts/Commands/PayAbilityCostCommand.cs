/*
 * Asks to pay an ability's cost for the card with session id _cardId. Validate returns the first
 * failing check: base validation, the sender being active, the card being among the target
 * player's currently activable cards, the card being face up, and the card being in a second
 * activable-cards query.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts
{
     [Serializable]
    public class PayAbilityCostCommand : PlayerGameCommand
    {
        [SerializeField]
        [FullSerializer.fsProperty]
        private int _cardId;
        
        public PayAbilityCostCommand()
        {
        }

        public int CardId
        {
            get { return _cardId; }
            set { _cardId = value ; }
        }

        public override CommandValidity Validate(GameSession gameSession)
        {
            CommandValidity validityServer = base.Validate(gameSession);
            if (validityServer != CommandValidity.Valid)
            {
                return validityServer;
            }

            // Check player is active
            if (!gameSession.IsActivePlayer(_sender))
            {
                return CommandValidity.PlayerIsNotActive;
            }

            // Activity is checked for _sender, but the activable cards are taken from
            // _actualTargetPlayer.
            var activableCards = gameSession.GetCurrentlyActivableCards(_actualTargetPlayer);
            // FirstOrDefault yields null when no card has this session id, which the next check
            // turns into ActivatedCardIsNotOnBoardOrNotActivable.
            var card = activableCards.FirstOrDefault(cardTarget => cardTarget.SessionId == _cardId);
            if (card == null)
            {
                return CommandValidity.ActivatedCardIsNotOnBoardOrNotActivable;
            }

            // A face-down card can be in the activable list and still be refused here.
            if (card.FaceDown)
            {
                return CommandValidity.CantActivateFaceDownCard;
            }

            var cardActivableNow = gameSession.GetCurrentlyActivableCards(_actualTargetPlayer);
            if (!cardActivableNow.Contains(card))
            {
                return CommandValidity.CardCantBeActivatedRightNow;
            }

            return CommandValidity.Valid ;
        }
    }
}
