/*
 * Builds one menu button per DeckHolder handed to SetPossibleDecks and maps the selected button
 * back to a deck by its position in the group's button list. SetPossibleDecks must come first,
 * because CreateDeckButtons and SelectButton(DeckHolder) read the array without a null check.
 */
using Assets.Scripts.DataHolders;
using Assets.Scripts.Mono.Menus.Components;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Menus.Modules
{
    public class DeckSelectorModule : BasicMenuButtonGroup
    {
        DeckHolder[] _possibleDecks;

        /// <summary>
        /// Returns -1 when nothing is selected. Because this index is used as a deck index, the
        /// button order must match the order of _possibleDecks.
        /// </summary>
        int SelectedDeckIdx
        {
            get
            {
                if (SelectedButton != null)
                {
                    return _buttonsList.IndexOf(SelectedButton);
                }
                return -1;
            }
        }

        public DeckHolder SelectedDeck
        {
            get
            {
                if (_possibleDecks != null && SelectedDeckIdx >= 0 && SelectedDeckIdx < _possibleDecks.Length)
                    return _possibleDecks[SelectedDeckIdx];
                return null;
            }
        }

        public bool CanCreateNewDeck()
        {
            // True when there are at most three decks: 3 decks gives 2 < 3, which is true; 4 decks
            // gives 3 < 3, which is false. Also false when no decks were set.
            return _possibleDecks != null && (_possibleDecks.Length - 1) < 3;
        }

        public void SetPossibleDecks(DeckHolder[] decks)
        {
            _possibleDecks = decks;
        }

        public void CreateDeckButtons(Button original)
        {
            var collection = Menu.ClientProfileSession.CardsCollection;

            for (int i = 0; i < _possibleDecks.Length; ++i)
            {
                var instance = Instantiate(original);
                DeckHolder deck = _possibleDecks[i];

                instance.gameObject.SetActive(true);
                instance.transform.SetParent(transform.parent);
                instance.transform.localScale = Vector3.one;
                // Each clone is placed right after this module among its siblings, which pushes
                // earlier clones down. The sibling order therefore ends up reversed relative to
                // the array.
                instance.transform.SetSiblingIndex(transform.GetSiblingIndex() + 1);

                var btnComp = instance.GetComponent<BasicMenuButton>();
                if (btnComp is DeckSelectorButton)
                {
                    DeckSelectorButton deckBtn = (DeckSelectorButton)btnComp;
                    var validity = deck.ComputeValidityBasedOnProfile(collection);
                    // Validity is checked against the profile's card collection, and any result
                    // other than Valid shows the invalid indicator.
                    deckBtn.ActivateInvalidIndicator(validity != DeckValidity.Valid);
                }
                AddButtonToGroup(btnComp);

                var text = instance.GetComponentInChildren<TextMeshProUGUI>();
                if (text != null)
                    text.text = deck.DisplayedName;
            }
        }

        public void SelectButton(DeckHolder defaultDeck)
        {
            // Falls back to index 0 when no entry equals the given deck, found by comparing each
            // entry with ==.
            int defaultIdx = 0;
            for (int i = 0; i < _possibleDecks.Length; ++i)
            {
                if (_possibleDecks[i] == defaultDeck)
                {
                    defaultIdx = i;
                    break;
                }
            }

            SelectButton(defaultIdx);
        }

        public void EnableButtons(bool on)
        {
            foreach (var button in _buttonsList)
                button.Btn.interactable = on;
        }
    }
}
