/*
 * Decides whether a card passes the collection filters: released-only, class restriction, card
 * types, mana costs and a name or description search. Setters store each criterion, and the type
 * and mana setters also recompute whether any box in their group is ticked. Filter then rejects a
 * card at the first criterion it fails. An empty group means no filtering on that group, not an
 * empty result.
 */
using System;
using Assets.Scripts.DataHolders;

namespace Assets.Scripts.Filters
{
	public class CardFilter
	{
		public CardFilter()
		{
			// Both arrays must exist before ClearFilter, which loops over their lengths: nine mana
			// entries and four type entries.
			_manaCosts = new bool[9];
			_cardTypes = new bool[4];
			ClearFilter();

			SetCharacterClass(CharacterClassType.Any);
			SetClassCardsOnly(false);
			// Starts with no class restriction but hides unreleased cards.
			SetReleasedOnly(true);
		}

		/// <summary>
		/// Counts only mana, type and search text; the class and released-only settings never make
		/// the filter report active.
		/// </summary>
		public bool IsActive()
		{
			if (_filterByMana)
			{
				return true;
			}

			if (_filterByCardType)
			{
				return true;
			}

			if (!string.IsNullOrEmpty(_searchedName))
			{
				return true;
			}

			return false;
		}

		public void ClearFilter()
		{
			SetFilterByName(string.Empty);
			for (int index = 0; index < _manaCosts.Length; index++)
			{
				SetFilterByManaCost(index, false);
			}

			for (int index = 0; index < _cardTypes.Length; index++)
			{
				SetFilterByType((CardType)index, false);
			}
		}

		public void SetFilterByName(string name)
		{
			// Stored lower-cased and trimmed, so "  Fire " searches for "fire". The name must not
			// be null.
			_searchedName = name.ToLower().Trim();
		}

		public void SetFilterByType(CardType type, bool on)
		{
			_cardTypes[(int)type] = on;
			// The group is active while at least one entry is true, so clearing the last ticked
			// type turns type filtering off.
			_filterByCardType = ShouldFilterBeActive(_cardTypes);
		}

		public void SetFilterByManaCost(int mana, bool on)
		{
			_manaCosts[mana] = on;
			_filterByMana = ShouldFilterBeActive(_manaCosts);
		}

		public void SetCharacterClass(CharacterClassType classType)
		{
			_classType = classType;
		}

		public void SetClassCardsOnly(bool on)
		{
			_classCardsOnly = on;
		}

		public void SetReleasedOnly(bool on)
		{
			_releasedOnly = on;
		}

		public CharacterClassType FilteredClass
		{
			get
			{
				return _classType;
			}
		}

		public bool Filter(CardHolder card)
		{
			if (_releasedOnly && !card.Released)
			{
				return false;
			}

			// With class-only on, the card's own class must equal the selected class exactly; a
			// card that is only playable by that class fails here.
			if (_classCardsOnly && _classType != card.Class)
			{
				return false;
			}

			// Selecting Any skips the playability check entirely.
			if (_classType != CharacterClassType.Any && !card.CanBePlayedBy(_classType))
			{
				return false;
			}

			if (_filterByCardType && !_cardTypes[(int)card.Type])
			{
				return false;
			}

			// Costs above the last index share the last slot: with nine entries, a card costing 12
			// is checked against index 8.
			if (_filterByMana && !_manaCosts[Math.Min(_manaCosts.Length - 1, card.ManaCost)])
			{
				return false;
			}

			if (!string.IsNullOrEmpty(_searchedName) && !card.ContainsStringInNameOrDescription(_searchedName))
			{
				return false;
			}

			return true;
		}

		private static bool ShouldFilterBeActive(bool[] filterArray)
		{
			for (int index = 0; index < filterArray.Length; index++)
			{
				if (filterArray[index])
				{
					return true;
				}
			}

			return false;
		}

		private string _searchedName;
		private readonly bool[] _cardTypes;
		private readonly bool[] _manaCosts;
		private bool _filterByCardType;
		private bool _filterByMana;
		private CharacterClassType _classType;
		private bool _classCardsOnly;

		private bool _releasedOnly;
	}
}
