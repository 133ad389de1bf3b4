/*
 * Base class for card triggers. Each subclass gets its settings through ResolveInfos and its owner
 * player and card through the Register methods. It then answers IsActivatedBy for each gameplay
 * event. AreBaseConditionsMatched holds the checks that every subclass here runs first.
 */
using System;
using Assets.Scripts.DataHolders;

namespace Assets.Scripts
{
    public abstract class Trigger : ICloneable
    {
        protected ActorType _ownerPlayer;
        protected Card _ownerCard;

        public object Clone()
        {
            // MemberwiseClone copies field references. A clone therefore shares the same owner
            // card and holder objects until they are reassigned.
            return MemberwiseClone();
        }

        protected Trigger()
        {
        }

        public void RegisterOwnerPlayer(ActorType owner)
        {
            _ownerPlayer = owner;
        }

        public void RegisterOwnerCard(Card card)
        {
            _ownerCard = card;
        }

        public abstract void ResolveInfos(TriggerHolder infos);

        public abstract bool IsActivatedBy(GameplayEventArgs eventArguments);

        public bool AreBaseConditionsMatched(TriggerHolder infos, GameplayEventArgs eventArguments)
        {
            // A finished game rejects every event. With DuringPlayerTurn set, the trigger also
            // fires only while the owning player is the active one.
            if (eventArguments.GameSession.IsGameFinished())
            {
                return false;
            }

            if (infos.DuringPlayerTurn && !eventArguments.GameSession.IsActivePlayer(_ownerPlayer))
            {
                return false;
            }

            return true;
        }
    }
}
