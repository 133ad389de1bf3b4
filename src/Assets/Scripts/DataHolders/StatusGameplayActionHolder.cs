/*
 * Serializable data record for an action that applies a character status and can also turn on
 * guard. It reports which character status it refers to.
 */
using Assets.Scripts.GameplayActions;
using FullSerializer;
using System;
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    [Serializable]
    public class StatusGameplayActionHolder : GameplayActionHolder
    {
        [fsProperty]
        [SerializeField]
        private CharacterStatus _status;

        [fsProperty]
        [SerializeField]
        private bool _activateGuard;

        public StatusGameplayActionHolder()
        {
            Type = GameplayActionType.Status;
            ActionClass = typeof(StatusGameplayAction);
        }

        public CharacterStatus Status { get { return _status; } set { _status = value; } }
        public bool ActivateGuard { get { return _activateGuard; } set { _activateGuard = value; } }

        /// <summary>
        /// Matches on Status alone. ActivateGuard does not affect the answer, so a holder that only
        /// turns on guard still refers to its Status value.
        /// </summary>
        public override bool IsReferencingCharacterStatus(CharacterStatus status)
        {
            return Status == status;
        }
    }
}
