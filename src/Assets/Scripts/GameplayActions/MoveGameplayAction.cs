/*
 * Movement action whose step amount can depend on an attribute of the owner or of the opponent.
 * Retargeting records which actor that is, and the fumble check compares the evaluated destination
 * with the target's current position.
 */
using Assets.Scripts.DataHolders;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts.GameplayActions
{
    [System.Serializable]
    public class MoveGameplayAction : GameplayAction
    {
        /// <summary>
        /// Actor whose attribute sizes the move; it is set only for attribute-based step types.
        /// </summary>
        [fsProperty, SerializeField]
        private ActorType _skillOwner;
        [fsProperty, SerializeField]
        private bool _pushback;
        [fsProperty, SerializeField]
        private MoveGameplayActionHolder _infos;

        public ActorType SkillOwner { get { return _skillOwner; } }

        public bool Pushback { get { return _pushback; }  set { _pushback = value; } }

        public bool IsTeleport { get { return _infos.IsTeleport; } }

        public MoveType MoveType { get { return _infos.MoveType; } }

        public MoveStepType StepType { get { return _infos.StepType; } }

        public int StepAmount { get { return _infos.StepAmount; } }

        public AttributeType ReferenceAttribute { get { return _infos.ReferenceAttribute; } }

        public override void ResolveInfos(GameplayActionHolder infos)
        {
            _infos = infos as MoveGameplayActionHolder;
        }

        protected override GameplayActionHolder GetInfos()
        {
            return _infos;
        }

        public override void ChangeTargetsBasedOnOwner(ActorType owner)
        {
            // Example: owner Player1 stores Player2 under OpponentAttribute and Player1 under
            // PlayerAttribute; other step types leave _skillOwner untouched.
            if (StepType == MoveStepType.PlayerAttribute || StepType == MoveStepType.OpponentAttribute)
                _skillOwner = StepType == MoveStepType.PlayerAttribute ? owner : GameTools.GetOtherPlayer(owner);

            base.ChangeTargetsBasedOnOwner(owner);
        }

        public override bool WillFumble(GameSession gameSession)
        {
            if (_infos.MoveType == MoveType.Rotate 
                || _infos.MoveType == MoveType.RandomFreeSpace)
                return false; // toujours réussi à l'heure actuelle pour ces évaluations

            // A destination equal to the current position means no movement, which counts as a
            // fumble; rotation and random free-space moves skip this test.
            var result = gameSession.EvaluateMoveActionDestination(this);

            return result == gameSession.GetCharacterPosition(TargetActor);
        }
    }
}
