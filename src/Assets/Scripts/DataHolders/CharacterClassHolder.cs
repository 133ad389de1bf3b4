/*
 * Stores the game's character classes and the player levels that unlock five fury slots,
 * serialized through FullSerializer. The fsObject attribute registers a processor that calls
 * OnDeserialized after loading, which pads a shorter saved unlock array to five entries. Class
 * lookups go through GetCharacterClass, and both random picks share one Random instance.
 */
using FullSerializer;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
    /// <summary>
    /// Acts only on CharacterClassHolder, and only its after-deserialize hook does any work.
    /// </summary>
    public class CharacterClassHolderProcessor : fsObjectProcessor
    {
        public override bool CanProcess(Type type)
        {
            return type == typeof(CharacterClassHolder);
        }

        public override void OnBeforeDeserialize(Type storageType, ref fsData data)
        {
        }

        public override void OnAfterDeserialize(Type storageType, object instance)
        {
            var characterClassHolder = instance as CharacterClassHolder;
            if (characterClassHolder != null)
            {
                // Runs the array padding before any caller indexes fury slots 0 to 4.
                characterClassHolder.OnDeserialized();
            }
        }

        public override void OnBeforeSerialize(Type storageType, object instance)
        {
        }

        public override void OnAfterSerialize(Type storageType, object instance, ref fsData data)
        {
        }
    }

    [Serializable]
    [fsObject(Processor = typeof(CharacterClassHolderProcessor))]
    public class CharacterClassHolder
    {
        [SerializeField] [fsProperty] 
        private List<CharacterClass> _characterClasses = new List<CharacterClass>();
        [SerializeField] [fsProperty] 
        private int[] _levelNeededToUnlockFury = new int[5];

        /// <summary>
        /// Excluded from both Unity and FullSerializer serialization.
        /// </summary>
        [NonSerialized] [fsIgnore]
        private System.Random _random = new System.Random();

        public List<CharacterClass> CharacterClasses { get {return _characterClasses; } }

        public CharacterClass GetCharacterClass(CharacterClassType classType)
        {
            // Any and None are rejected as lookups, and Find returns null when no class matches.
            if (classType == CharacterClassType.Any || classType == CharacterClassType.None)
            {
                throw new ArgumentException("classType");
            }

            return _characterClasses.Find(characterClass => characterClass.Class == classType);
        }

        public void AddNewClass()
        {
            var characterClass = new CharacterClass();
            CharacterClasses.Add(characterClass);
        }

        public void DeleteObsoleteClasses()
        {
            CharacterClasses.RemoveAll(characterClass => characterClass.Deletable);
        }

        public CharacterClassType GetRandomPlayableClass()
        {
            var playableClasses = _characterClasses.FindAll(characterClass => characterClass.Playable);
            // Needs at least one playable class, because ElementAt on an empty list throws.
            var randomIndex = _random.Next(playableClasses.Count);
            return playableClasses.ElementAt(randomIndex).Class;
        }

        public CharacterClassType GetRandomPlayableClassOtherThan(CharacterClassType excludedClass)
        {
            // Same draw as above, but it also filters out the excluded class.
            var playableClasses = _characterClasses.FindAll(characterClass => characterClass.Playable && characterClass.Class != excludedClass);
            var randomIndex = _random.Next(playableClasses.Count);
            return playableClasses.ElementAt(randomIndex).Class;
        }

        public void SetUnlockingLevel(int furyIndex, int levelNeeded)
        {
            // Indexes outside 0 to 4 are silently ignored.
            if(furyIndex < 0 || furyIndex >= 5)
            {
                return;
            }

            _levelNeededToUnlockFury[furyIndex] = levelNeeded;
        }

        public int GetUnlockingLevel(int furyIndex)
        {
            if(furyIndex < 0 || furyIndex >= 5)
            {
                // -1 tells the caller that the index was out of range.
                return -1;
            }

            return _levelNeededToUnlockFury[furyIndex];
        }

        public int GetLastCardFuryIndexForLevel(CharacterClassType characterClass, int level)
        {
            // Scans from the highest slot downward, so the highest unlocked fury wins. With
            // thresholds [1,3,5,8,10] and level 6, slot 2 is picked. A padded -1 threshold is met
            // by any level of -1 or more.
            for(var i = _levelNeededToUnlockFury.Length - 1; i >= 0; i--)
            {
                if(level >= _levelNeededToUnlockFury[i])
                {
                    return GetCharacterClass(characterClass).GetFuryCardIndex(i);
                }
            }

            // Reached only when the level is below every threshold.
            return -1;
        }

        public void OnDeserialized()
        {
            if(_levelNeededToUnlockFury.Length < 5) //New data is added, resize the array
            {
                var smallerArray = _levelNeededToUnlockFury.ToArray();

                _levelNeededToUnlockFury = new int[5];
                for(var i = 0; i < 5; i++)
                {
                    // Keeps the saved values and fills the new slots with -1, so [2,4,6] becomes
                    // [2,4,6,-1,-1].
                    _levelNeededToUnlockFury[i] = i < smallerArray.Length ? smallerArray[i] : -1;
                }
            }
        }
    }
}
