/*
 * Card-status action whose fumble check asks the session whether the target has an equipped card
 * of the holder's type that still lacks the holder's status.
 */
using Assets.Scripts;
using Assets.Scripts.DataHolders;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts.GameplayActions
{
    [System.Serializable]
    public class CardStatusGameplayAction : GameplayAction
    {
        [fsProperty, SerializeField]
        private CardStatusGameplayActionHolder _infos;

        public CardStatus Status { get { return _infos.Status; } }

        public CardType CardType { get { return _infos.CardType; } }

        public override void ResolveInfos(GameplayActionHolder infos)
        {
            _infos = infos as CardStatusGameplayActionHolder;
        }

        protected override GameplayActionHolder GetInfos()
        {
            return _infos;
        }

        public override bool WillFumble(GameSession gameSession)
        {
            // It fumbles exactly when the session finds no equipped card of that type without the
            // status.
            var hasConcernedCardWithoutStatus = gameSession.HasPlayerEquipedCardOfSpecifiedTypeWithoutStatus(TargetActor, _infos.CardType, _infos.Status);

            return !hasConcernedCardWithoutStatus;
        }
    }
}
