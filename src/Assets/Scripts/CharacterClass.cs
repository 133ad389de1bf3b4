/*
 * Holds one character class's settings (class type, speed, playable flag, favourite weapon,
 * high-damage threshold and five fury card slots) for Unity and FullSerializer serialization.
 * Setters for serialized values raise a dirty flag only when the value actually changes. Deletable
 * and IsOverriddenAsUnreleased are runtime-only flags that never set it. After FullSerializer
 * reads an instance, the processor calls OnDeserialized, which pads a short fury card array to
 * five slots.
 */
using System;
using System.Linq;
using UnityEngine;
using FullSerializer;
using Assets.Scripts.GameplayActions;
using Assets.Scripts.DataHolders;

namespace Assets.Scripts
{
    /// <summary>
    /// Attached through the fsObject attribute on CharacterClass below, so FullSerializer uses it
    /// for every CharacterClass it reads or writes.
    /// </summary>
    public class CharacterClassProcessor : fsObjectProcessor
    {
        public override bool CanProcess(Type type)
        {
            return type == typeof(CharacterClass);
        }

        public override void OnBeforeDeserialize(Type storageType, ref fsData data)
        {

        }

        /// <summary>
        /// The after-deserialize hook is the only one that does work, so arrays loaded from data
        /// with fewer than five fury slots are padded before anything reads them.
        /// </summary>
        public override void OnAfterDeserialize(Type storageType, object instance)
        {
            var charClass = instance as CharacterClass;

            if (charClass != null)
                charClass.OnDeserialized();
        }

        public override void OnBeforeSerialize(Type storageType, object instance)
        {

        }

        public override void OnAfterSerialize(Type storageType, object instance, ref fsData data)
        {

        }
    }

    [Serializable]
    [fsObject(Processor = typeof(CharacterClassProcessor))]
    public class CharacterClass
    {
        [SerializeField]
        [fsProperty]
        private CharacterClassType _class;

        [SerializeField]
        [fsProperty]
        private int _speed = 1;

        [SerializeField]
        [fsProperty]
        private bool _playable = false;

        [SerializeField]
        [fsProperty]
        private VisualDamageType _favoriteWeapon;

        /// <summary>
        /// Nothing in this class clears this flag once a setter has raised it.
        /// </summary>
        [NonSerialized]
        private bool _dirty;

        [NonSerialized]
        private bool _deletable;

        /// <summary>
        /// While this is set, the Playable getter reports false, but the stored _playable value is
        /// left unchanged.
        /// </summary>
        [NonSerialized]
        private bool _isOverriddenAsUnreleased;

        /// <summary>
        /// The slots are addressed by array index 0 to 4, and OnDeserialized fills any missing slot
        /// with -1.
        /// </summary>
        [SerializeField]
        [fsProperty]
        private int[] _furyCardIndices = new int[5];

        [SerializeField]
        [fsProperty]
        private int _highDamageThreshold = 5;

        public bool Dirty
        {
            get { return _dirty; }
        }

        public bool Deletable
        {
            get { return _deletable; }
            set { _deletable = value; }
        }

        public CharacterClassType Class
        {
            get { return _class; }
            set
            {
                if (_class == value)
                    return;

                _class = value;
                _dirty = true;
            }
        }

        public int Speed
        {
            get { return _speed; }
            set
            {
                if (_speed == value)
                    return;

                _speed = value;
                _dirty = true;
            }
        }

        public bool Playable
        {
            // For example, a stored true combined with the override gives false. The setter
            // compares against the stored field, not against this result.
            get { return _playable && !_isOverriddenAsUnreleased; }
            set
            {
                if (_playable == value)
                    return;

                _playable = value;
                _dirty = true;
            }
        }

        public bool IsOverriddenAsUnreleased
        {
            get { return _isOverriddenAsUnreleased; }
            set { _isOverriddenAsUnreleased = value; }
        }

        public int HighDamageThreshold
        {
            get { return _highDamageThreshold; }
            set
            {
                if (_highDamageThreshold == value)
                    return;

                _highDamageThreshold = value;
                _dirty = true;
            }
        }

        public VisualDamageType FavoriteWeapon
        {
            get { return _favoriteWeapon; }
            set
            {
                if (_favoriteWeapon == value)
                    return;

                _favoriteWeapon = value;
                _dirty = true;
            }
        }

        /// <summary>
        /// A slot outside 0 to 4 returns -1, the same value a padded slot holds, so callers cannot
        /// tell the two cases apart.
        /// </summary>
        public int GetFuryCardIndex(int arrayIndex)
        {
            if (arrayIndex < 0 || arrayIndex >= 5)
                return -1;

            return _furyCardIndices[arrayIndex];
        }

        /// <summary>
        /// Reverse lookup that returns the first slot holding the value, or -1 if no slot holds it.
        /// </summary>
        public int GetArrayIndexForFury(int furyIndex)
        {
            for (var i = 0; i < _furyCardIndices.Length; i++)
                if (_furyCardIndices[i] == furyIndex)
                    return i;

            return -1;
        }

        public int GetLastFuryCardIndexForLevel(int level)
        {
            return -1;
        }

        /// <summary>
        /// An out-of-range slot is ignored silently, and writing the value already stored leaves
        /// the dirty flag untouched.
        /// </summary>
        public void SetFuryCardIndex(int arrayIndex, int value)
        {
            if (arrayIndex < 0 || arrayIndex >= 5)
                return;

            if (_furyCardIndices[arrayIndex] == value)
                return;

            _furyCardIndices[arrayIndex] = value;
            _dirty = true;
        }

        public bool IsValidFuryCardIndex(int cardIndex)
        {
            // After padding, a query for -1 returns true, because padded slots hold -1.
            return _furyCardIndices.Contains(cardIndex);
        }

        public void OnDeserialized()
        {
            // make sure we don't have an outdated instance with fewer fury cards
            if (_furyCardIndices.Length < 5)
            {
                // The old values are copied first, because the field is replaced on the next line.
                // For example, a loaded [3, 7] becomes [3, 7, -1, -1, -1], while arrays of five or
                // more are left as they are.
                var previousArray = _furyCardIndices.ToArray();
                _furyCardIndices = new int[5];

                for (var i = 0; i < 5; i++)
                    _furyCardIndices[i] = i < previousArray.Length ? previousArray[i] : -1;
            }
        }
    }
}
