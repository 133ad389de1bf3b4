/*
 * Fires when the owning card's own ability event happens. The holder's AbilityType chooses the
 * event: a paid ability being activated, or the card running out of fading. The event must be the
 * matching args class and name this exact card. Any other ability type returns false.
 */
using Assets.Scripts.DataHolders;
using JetBrains.Annotations;

namespace Assets.Scripts.Triggers
{
    public class CardAbilityTrigger : Trigger
    {
        private CardAbilityTriggerHolder _infos;

        /// <summary>
        /// Returns false instead of reading a holder that has not been resolved.
        /// </summary>
        [UsedImplicitly]
        public bool IsPaidAbility => (_infos != null) && (_infos.AbilityType == CardAbilityType.PaidAbility);

        public override bool IsActivatedBy(GameplayEventArgs eventArguments)
        {
            if (!AreBaseConditionsMatched(_infos, eventArguments))
            {
                return false;
            }

            switch (_infos.AbilityType)
            {
                    case CardAbilityType.PaidAbility:
                    // The cast is done twice: once to test the event class and once to read its
                    // card.
                    if ((eventArguments as CardPaidAbilityActivatedArgs) == null)
                    {
                        return false;
                    }
                    return (eventArguments as CardPaidAbilityActivatedArgs).Card == _ownerCard;
                    case CardAbilityType.ReachEmptyFading:
                    if ((eventArguments as CardRunningOutOfFadingArgs) == null)
                    {
                        return false;
                    }
                    return (eventArguments as CardRunningOutOfFadingArgs).Card == _ownerCard;
            }

            return false;
        }

        public override void ResolveInfos(TriggerHolder infos)
        {
            _infos = infos as CardAbilityTriggerHolder;
        }
    }
}
