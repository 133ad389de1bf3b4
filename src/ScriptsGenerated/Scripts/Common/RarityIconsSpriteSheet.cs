/*
 * Picks a card-rarity sprite in two steps. The character class selects one of six Inspector-filled
 * icon sets, and the rarity's enum value then indexes that set's sprite array. Classes without a
 * dedicated set share the generic set.
 */
using Assets.Scripts.DataHolders;
using UnityEngine;

namespace Assets.Scripts.Mono.SpriteSheetsHolders.Common
{
	public class RarityIconsSpriteSheet : MonoBehaviour
	{
		[System.Serializable]
		private class ClassRarityIcons
		{
			[SerializeField]
			private Sprite[] _icons = new Sprite[5];

			public Sprite GetRarityIcon(CardRarity rarity)
			{
				// The rarity's integer value is the array index, so each rarity value must fall
				// below the serialized length, five by default; otherwise indexing throws
				// IndexOutOfRangeException.
				return _icons[(int)rarity];
			}
		}
		[SerializeField]
		private ClassRarityIcons _genericRarityIcons;
		[SerializeField]
		private ClassRarityIcons _ninjaRarityIcons;
		[SerializeField]
		private ClassRarityIcons _knightRarityIcons;
		[SerializeField]
		private ClassRarityIcons _hunterRarityIcons;
		[SerializeField]
		private ClassRarityIcons _wizardRarityIcons;
		[SerializeField]
		private ClassRarityIcons _scientistRarityIcons;

		public Sprite GetRarityIcon(CharacterClassType characterClassType, CardRarity rarity)
		{
			ClassRarityIcons rarityIcons = GetRarityIconsOfClass(characterClassType);
			return rarityIcons.GetRarityIcon(rarity);
		}

		private ClassRarityIcons GetRarityIconsOfClass(CharacterClassType characterClassType)
		{
			switch (characterClassType)
			{
			case CharacterClassType.Ninja:
				return _ninjaRarityIcons;
			case CharacterClassType.Hunter:
				return _hunterRarityIcons;
			case CharacterClassType.Knight:
				return _knightRarityIcons;
			case CharacterClassType.Wizard:
				return _wizardRarityIcons;
			case CharacterClassType.Scientist:
				return _scientistRarityIcons;
			// Any class value not listed above, including ones added to the enum later, gets the
			// generic icons.
			default: return _genericRarityIcons;
			}
		}
	}
}
