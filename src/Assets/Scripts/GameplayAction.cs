/*
 * Base for every gameplay effect: a subclass stores a typed data holder through ResolveInfos, and
 * the base reads targeting and value settings from it through GetInfos. Each action can own a tree
 * of additional actions, and the random flag, owner registration, observers and retargeting all
 * recurse down that tree. Launch raises only this action's own event. Clone returns a detached
 * copy with no listeners, so observers must be registered after cloning.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.DataHolders;
using Assets.Scripts.GameplayActions;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts
{
    [System.Serializable]
    public abstract class GameplayAction : ICloneable
    {
        public delegate void GameActionHandler(GameplayAction action);

        [fsProperty, SerializeField]
        protected ActorType _ownerPlayer;
        [fsProperty, SerializeField]
        protected bool _randomAction;
        /// <summary>
        /// Unknown means unresolved; TargetActor then derives the target from the owner on each
        /// read.
        /// </summary>
        [fsProperty, SerializeField]
        protected ActorType _targetActor;
        [field: NonSerialized]
        public event GameActionHandler ActionLaunched;

        [fsProperty, SerializeField]
        private List<GameplayAction> _additionalActions = new List<GameplayAction>();

        public ActorType OwnerPlayer { get { return _ownerPlayer; } }

        public bool RandomAction
        {
            get { return _randomAction; }
            set
            {
                _randomAction = value;
                foreach (var additionalAction in AdditionalActions)
                    additionalAction.RandomAction = value;
            }
        }

        public List<GameplayAction> AdditionalActions
        {
            get { return _additionalActions; }
            set { _additionalActions = value; }
        }

        /// <summary>
        /// These reads need ResolveInfos to have stored a holder of the subclass's own type first;
        /// otherwise GetInfos returns null and they throw.
        /// </summary>
        public PlayerType TargetPlayer { get { return GetInfos().TargetPlayer; } }

        public PlayerType BaseAttributeOwner { get { return GetInfos().BaseAttributeOwner; } }

        /// <summary>
        /// PlayerType.Player picks the owner; any other value picks GameTools.GetOtherPlayer of the
        /// owner.
        /// </summary>
        public ActorType GetBaseAttributeActor()
        {
            return BaseAttributeOwner == PlayerType.Player
                ? _ownerPlayer
                : GameTools.GetOtherPlayer(_ownerPlayer);
        }

        public ActionValueType BaseValueType { get { return GetInfos().BaseValueType; } }

        public int BaseConstantValue { get { return GetInfos().BaseConstantValue; } }

        public AttributeType BaseReferenceAttributeType { get { return GetInfos().BaseReferenceAttributeType; } }

        public ActorType TargetActor
        {
            get { return _targetActor != ActorType.Unknown ? _targetActor : ConvertTargetPlayerIntoTargetActorBasedOnOwner(_ownerPlayer); }
            set
            {
                if (value != ActorType.Player1 && value != ActorType.Player2)
                    throw new ArgumentException();
                _targetActor = value;
            }
        }

        /// <summary>
        /// Example: owner Player1 with TargetPlayer Player gives Player1, and any other
        /// TargetPlayer, Any included, gives Player2; an owner other than Player1 mirrors this.
        /// </summary>
        private ActorType ConvertTargetPlayerIntoTargetActorBasedOnOwner(ActorType owner)
        {
            return owner == ActorType.Player1
                ? (TargetPlayer == PlayerType.Player ? ActorType.Player1 : ActorType.Player2)
                : (TargetPlayer == PlayerType.Player ? ActorType.Player2 : ActorType.Player1);
        }

        #region Functions

        public abstract void ResolveInfos(GameplayActionHolder infos);

        protected abstract GameplayActionHolder GetInfos();

        public object Clone()
        {
            // MemberwiseClone is shallow, so the clone shares the data holder with the original;
            // OnAfterClone replaces the event and the list, which must not be shared.
            var clone = (GameplayAction)MemberwiseClone();
            clone.OnAfterClone();
            return clone;
        }

        void OnAfterClone()
        {
            // Runs on the clone: dropping the copied listeners keeps launches of the copy from
            // reaching the original's observers.
            ActionLaunched = null;

            // The copy still points at the original's list, so it gets a new list of cloned
            // children, each re-owned by this clone's owner.
            var clonedAdditionalActions = _additionalActions;
            _additionalActions = new List<GameplayAction>(_additionalActions.Count);
            foreach (var additionalAction in clonedAdditionalActions)
            {
                var newAction = (GameplayAction)additionalAction.Clone();
                newAction.RegisterOwnerPlayer(_ownerPlayer);
                _additionalActions.Add(newAction);
            }
        }

        /// <summary>
        /// Dit à l'action quel est le joueur propriétaire de l'action pour changer les cibles en fonctions du propriétaire
        /// </summary>
        /// <param name="owner">Le joueur qui possède l'action</param>
        public void RegisterOwnerPlayer(ActorType owner)
        {
            _ownerPlayer = owner;
            foreach (var gameplayAction in AdditionalActions)
                gameplayAction.RegisterOwnerPlayer(owner);

            // Retargeting reads TargetPlayer from the holder, so it is skipped until a holder is
            // resolved.
            if (GetInfos() != null)
                ChangeTargetsBasedOnOwner(owner);
        }

        #endregion

        public void Launch()
        {
            if (ActionLaunched != null)
                ActionLaunched.Invoke(this);
        }

        public void RegisterObserver(GameActionHandler handler)
        {
            // As with any C# event, registering the same handler twice makes it run twice per
            // launch.
            ActionLaunched += handler;
            foreach (var additionalAction in AdditionalActions)
                additionalAction.RegisterObserver(handler);
        }

        public void UnregisterObserver(GameActionHandler handler)
        {
            ActionLaunched -= handler;
            foreach (var additionalAction in AdditionalActions)
                additionalAction.UnregisterObserver(handler);
        }

        public virtual void ChangeTargetsBasedOnOwner(ActorType owner)
        {
            _targetActor = ConvertTargetPlayerIntoTargetActorBasedOnOwner(owner);
            foreach (var additionalAction in AdditionalActions)
                additionalAction.ChangeTargetsBasedOnOwner(owner);
        }

        public virtual bool DoesInflictDamage()
        {
            return false;
        }

        public virtual bool DoesGiveOneTurnTemporaryWeaponBonus()
        {
            return false;
        }

        /// <summary>
        /// The base rule is never; subclasses return true when the session lacks what the action
        /// would act on.
        /// </summary>
        public virtual bool WillFumble(GameSession gameSession)
        {
            return false;
        }
    }
}
