/*
 * Carries the session ids of hand cards the sender wants to reroll during the mulligan phase.
 * Validate returns the first failing check: base validation, the game state being
 * WaitingForMulligan, the sender not having done a mulligan yet, no repeated ids, and every id
 * being in the sender's hand. An empty list passes every check and is Valid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts
{
    [Serializable]
    public class MulliganCommand : PlayerGameCommand
    {
        /// <summary>
        /// Serialized both by FullSerializer and by Unity; the property below hands out this same
        /// list reference.
        /// </summary>
        [FullSerializer.fsProperty]
        [SerializeField]
        private List<int> _rerolledCardsId;

        public MulliganCommand()
        {
        }

        public List<int> RerolledCardsId
        {
            get { return _rerolledCardsId; }
            set { _rerolledCardsId = value; }
        }


        public override CommandValidity Validate( GameSession gameSession )
        {
            CommandValidity validityServer = base.Validate( gameSession );
            if( validityServer != CommandValidity.Valid )
            {
                return validityServer;
            }

            if( gameSession.CurrentGameState != GameState.WaitingForMulligan )
            {
                return CommandValidity.CantPerformMulliganRightNow;
            }

            if( gameSession.HasAlreadyPerformedMulligan( _sender ) )
            {
                return CommandValidity.CantPerformMulliganTwice;
            }

            // Distinct collapses repeats, so ids [4, 4, 7] give 3 > 2 and are rejected.
            if( _rerolledCardsId.Count > _rerolledCardsId.Distinct().Count() )
            {
                return CommandValidity.CantRerollSameCardTwice;
            }

            // Make sure every card to reroll is in hand
            List<Card> handCards = gameSession.GetHand( _sender ).ToList();
            foreach( int cardId in _rerolledCardsId )
            {
                // Matches on SessionId, the per-game instance id, so two copies of the same card
                // are told apart.
                Card cardInDeck = handCards.FirstOrDefault( card => card.SessionId == cardId );
                if( cardInDeck == null )
                {
                    return CommandValidity.CantRerollCardNotInHand;
                }
            }
            return CommandValidity.Valid;
        }


    }
}
