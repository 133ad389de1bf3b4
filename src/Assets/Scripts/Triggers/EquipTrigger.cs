/*
 * Fires when the owning card itself is played face up, reported by a CardPlayedArgs, once the base
 * conditions hold.
 */
using Assets.Scripts.DataHolders;
using JetBrains.Annotations;

namespace Assets.Scripts.Triggers
{
    public class EquipTrigger : Trigger
    {
        private EquipTriggerHolder _infos;

        public override void ResolveInfos(TriggerHolder infos)
        {
            _infos = infos as EquipTriggerHolder;
        }

        public override bool IsActivatedBy(GameplayEventArgs eventArguments)
        {
            // Checks the base conditions
            if (!AreBaseConditionsMatched(_infos, eventArguments))
            {
                return false;
            }

            var playedCardEvent = eventArguments as CardPlayedArgs;
            if (playedCardEvent != null)
            {
                // A face-down play of the same card does not count.
                return (playedCardEvent.Card == _ownerCard) && !playedCardEvent.Card.FaceDown;
            }

            return false;
        }
    }
}
