/*
 * Serializable data record for an energy action. It holds the kind of energy operation and an
 * integer amount, and its constructor tags it as GameplayActionType.Energy.
 */
using Assets.Scripts.GameplayActions;
using FullSerializer;
using System;
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    [Serializable]
    public class EnergyGameplayActionHolder : GameplayActionHolder
    {
        [fsProperty]
        [SerializeField]
        private EnergyActionType _energyActionType;

        /// <summary>
        /// No initializer, so a new energy action carries an amount of 0 until one is set.
        /// </summary>
        [fsProperty]
        [SerializeField]
        private int _amount;

        public EnergyGameplayActionHolder()
        {
            Type = GameplayActionType.Energy;
            ActionClass = typeof(EnergyGameplayAction);
        }

        public EnergyActionType EnergyActionType { get { return _energyActionType; } set { _energyActionType = value; } }
        public int Amount { get { return _amount; } set { _amount = value; } }
    }
}
