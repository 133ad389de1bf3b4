/*
 * Keeps one last-used fury value per character class in a ten-slot integer array. A slot is found
 * by casting CharacterClassType to int, and every slot starts at zero.
 */
using System;
using Assets.Scripts.DataHolders;

namespace Assets.Scripts.NetworkClasses
{
    [Serializable]
    public class LastUsedFuriesList
    {

        public LastUsedFuriesList()
        {
            LastUsedFuries = new int[10];
            for(int i = 0; i < LastUsedFuries.Length; i++)
            {
                LastUsedFuries[i] = 0;
            }
        }

        public int[] LastUsedFuries{get;private set;}

		public int GetLastUsedFuryBy(CharacterClassType characterClassType)
		{
			// Any enum value whose integer is outside 0 to 9 throws IndexOutOfRangeException.
			// SetLastUsedFuryBy below indexes the same way.
			return LastUsedFuries[(int)characterClassType];
		}

		public void SetLastUsedFuryBy(int fury, CharacterClassType characterClassType)
        { 
            LastUsedFuries[(int) characterClassType] = fury;
        }
    }
}
