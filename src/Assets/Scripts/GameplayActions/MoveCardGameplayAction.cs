/*
 * Card-moving action that also records a cause set by its caller; the fumble check applies only
 * when cards are taken from the board.
 */
using Assets.Scripts.DataHolders;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts.GameplayActions
{
    [System.Serializable]
    public class MoveCardGameplayAction : GameplayAction
    {
        [fsProperty, SerializeField]
        private MoveCardGameplayActionHolder _infos;
        [fsProperty, SerializeField]
        private CardMoveCause _cause;

        public MoveCardType MoveCardType { get { return _infos.MoveCardType; } }

        public AmountType AmountType { get { return _infos.AmountType; } }

        public int Count { get { return _infos.Count; } }

        public bool AtRandom { get { return _infos.AtRandom; } }

        public CardZoneType FromZone { get { return _infos.FromZone; } }

        public SlotType Slot { get { return _infos.Slot; } }
        
        public CardStatus CardStatus { get { return _infos.CardStatus; } }

        /// <summary>
        /// Cause is serialized with the action and comes from this setter rather than from the
        /// holder.
        /// </summary>
        public CardMoveCause Cause { get { return _cause; } set { _cause = value; } }

        public override void ResolveInfos(GameplayActionHolder infos)
        {
            _infos = infos as MoveCardGameplayActionHolder;
        }

        protected override GameplayActionHolder GetInfos()
        {
            return _infos;
        }

        public override bool WillFumble(GameSession gameSession)
        {
            // Taking from a board slot fumbles when the target has no card in that slot; other
            // source zones never fumble.
            if (_infos.FromZone == CardZoneType.Board)
                return !gameSession.HasPlayerCardInSlot(TargetActor, _infos.Slot);
            return false;
        }
    }    
}
