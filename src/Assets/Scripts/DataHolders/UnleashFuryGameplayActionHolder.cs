/*
 * Serializable data record for the unleash-fury action. It sets the GameplayActionType tag to Fury
 * and the action class type, and holds no data of its own.
 */
using Assets.Scripts.GameplayActions;
using FullSerializer;
using System;
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    [Serializable]
    public class UnleashFuryGameplayActionHolder : GameplayActionHolder
    {
        public UnleashFuryGameplayActionHolder()
        {
            Type = GameplayActionType.Fury;
            ActionClass = typeof(UnleashFuryGameplayAction);
        }
    }

}
