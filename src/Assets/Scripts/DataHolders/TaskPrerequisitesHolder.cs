/*
 * Holds one serializable task prerequisite: a prerequisite type, a character class and an integer
 * value, each exposed through a plain read/write property. Every field has both Unity's
 * SerializeField and FullSerializer's fsProperty, so both serializers can store these private
 * fields.
 */
using System;

namespace Assets.Scripts.DataHolders
{
    [Serializable]
    public class TaskPrerequisitesHolder
    {
        [FullSerializer.fsProperty, UnityEngine.SerializeField] private PrerequisiteType _prerequisiteType;
        [FullSerializer.fsProperty, UnityEngine.SerializeField] private CharacterClassType _prerequisiteClassType;
        [UnityEngine.SerializeField, FullSerializer.fsProperty] private int _value;

        public PrerequisiteType Type
        {
            get { return _prerequisiteType; }
            set { _prerequisiteType = value; }
        }

        public CharacterClassType ClassType
        {
            get { return _prerequisiteClassType; }
            set { _prerequisiteClassType = value; }
        }

        public int Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
