/*
 * Stores integer crafting values per card rarity in four tables: the cost to create a card, the
 * cost to create its foil version, the reward for destroying a card and the reward for destroying
 * a foil. CraftValuesHolder passes each getter and setter to one CraftValuesArrayHolder, which
 * indexes a fixed int array by the rarity's numeric value. A table that is null reads as 0 and
 * ignores writes.
 */
using FullSerializer;
using System;
using UnityEngine;

namespace Assets.Scripts.DataHolders
{
	[Serializable]
	public class CraftValuesHolder
	{
		/// <summary>
		/// All four tables are serialized through both FullSerializer and Unity, and the
		/// constructor fills each one so a new holder never starts with a null table.
		/// </summary>
		[fsProperty, SerializeField] private CraftValuesArrayHolder _craftCreationCosts = null;
		[fsProperty, SerializeField] private CraftValuesArrayHolder _craftCreationFoilCosts = null;
		[fsProperty, SerializeField] private CraftValuesArrayHolder _craftDestructionRewards = null;
		[fsProperty, SerializeField] private CraftValuesArrayHolder _craftDestructionFoilRewards = null;

		public CraftValuesHolder()
		{
			_craftCreationCosts = new CraftValuesArrayHolder();
			_craftCreationFoilCosts = new CraftValuesArrayHolder();
			_craftDestructionRewards = new CraftValuesArrayHolder();
			_craftDestructionFoilRewards = new CraftValuesArrayHolder();
		}

		public int GetCraftCreationCost(CardRarity cardRarity)
		{
			if (_craftCreationCosts != null)
			{
				return _craftCreationCosts.GetCraftValue(cardRarity);
			}
			return 0;
		}

		public void SetCraftCreationCost(CardRarity cardRarity, int val)
		{
            if (_craftCreationCosts != null)
            {
                _craftCreationCosts.SetCraftValue(cardRarity, val);
            }
		}

		public int GetCraftCreationFoilCost(CardRarity cardRarity)
		{
            if (_craftCreationFoilCosts != null)
            {
                return _craftCreationFoilCosts.GetCraftValue(cardRarity);
            }
            return 0;
		}

		public void SetCraftCreationFoilCost(CardRarity cardRarity, int val)
		{
            if (_craftCreationFoilCosts != null)
            {
                _craftCreationFoilCosts.SetCraftValue(cardRarity, val);
            }
		}

		public int GetCraftDestructionReward(CardRarity cardRarity)
		{
            if (_craftDestructionRewards != null)
            {
                return _craftDestructionRewards.GetCraftValue(cardRarity);
            }
            return 0;
		}

		public void SetCraftDestructionReward(CardRarity cardRarity, int val)
		{
            if (_craftDestructionRewards != null)
            {
                _craftDestructionRewards.SetCraftValue(cardRarity, val);
            }
		}

		public int GetCraftDestructionFoilReward(CardRarity cardRarity)
		{
            if (_craftDestructionFoilRewards != null)
            {
                return _craftDestructionFoilRewards.GetCraftValue(cardRarity);
            }
            return 0;
		}

		public void SetCraftDestructionFoilReward(CardRarity cardRarity, int val)
		{
            if (_craftDestructionFoilRewards != null)
            {
                _craftDestructionFoilRewards.SetCraftValue(cardRarity, val);
            }
		}
	}

	[Serializable]
	public class CraftValuesArrayHolder
	{
		/// <summary>
		/// Five slots, one for each rarity value from 0 to 4; a serialized array of another length
		/// changes how many rarities can be read or written.
		/// </summary>
		[SerializeField, fsProperty]
		private int[] _craftValues = new int[5];

		public CraftValuesArrayHolder()
		{
		}

		/// <summary>
		/// Reads the slot at the rarity's enum value; a value past the end of the array yields 0,
		/// e.g. rarity value 6 against the 5-slot array returns 0 instead of reading out of range.
		/// </summary>
		public int GetCraftValue(CardRarity cardRarity)
		{
			int index = (int)cardRarity;
			return index < _craftValues.Length ? _craftValues[(int)cardRarity] : 0;
		}

		/// <summary>
		/// Writes only when the rarity's value fits the array; a rarity outside it is dropped
		/// silently, so a later get for it still returns 0.
		/// </summary>
		public void SetCraftValue(CardRarity cardRarity, int val)
		{
			int index = (int)cardRarity;
			if (index < _craftValues.Length)
			{
				_craftValues[(int)cardRarity] = val;
			}
		}
	}
}
