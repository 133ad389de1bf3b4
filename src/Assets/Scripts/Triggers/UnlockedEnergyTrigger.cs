/*
 * Fires when an EnergyUnlockedArgs event reports a positive unlocked amount for a player matching
 * the configured side.
 */
using Assets.Scripts.DataHolders;
using JetBrains.Annotations;

namespace Assets.Scripts.Triggers
{
    public class UnlockedEnergyTrigger : Trigger
    {
        private UnlockedEnergyTriggerHolder _infos;

        [UsedImplicitly] public PlayerType Player => _infos.Player;

        public override bool IsActivatedBy(GameplayEventArgs eventArguments)
        {
            // Checks the base conditions
            if (!AreBaseConditionsMatched(_infos, eventArguments))
            {
                return false;
            }

            var energyUnlockedArgs = eventArguments as EnergyUnlockedArgs;
            if (energyUnlockedArgs != null)
            {
                var playerTypeMatched = true;
                if (Player != PlayerType.Any)
                {
                    var player = Player == PlayerType.Player ? _ownerPlayer : GameTools.GetOtherPlayer(_ownerPlayer);
                    playerTypeMatched = player == eventArguments.EventActor;
                }

                // A zero or negative amount never fires, even for the right player. For example,
                // Amount 1 from the owner fires when Player is set to Player.
                return (energyUnlockedArgs.Amount > 0) && playerTypeMatched;
            }

            return false;
        }

        public override void ResolveInfos(TriggerHolder infos)
        {
            _infos = infos as UnlockedEnergyTriggerHolder;
        }
    }
}
