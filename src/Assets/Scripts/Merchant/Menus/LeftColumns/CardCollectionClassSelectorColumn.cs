/*
 * Class column for the card collection screen. It shows every deck of the selected class, because
 * the base filter is not overridden, plus a New Deck button when the deck selector allows one.
 * Tapping the selected class again collapses or re-expands its deck list. Refresh reloads the deck
 * lists and the per-class card counters.
 */
using Assets.Scripts.DataHolders;
using Assets.Scripts.Mono.Menus.Components;
using Assets.Scripts.Mono.Menus.Modules;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Menus.LeftColumns
{
  public class CardCollectionClassSelectorColumn : ClassSelectorColumnBase
  {
    [SerializeField]
    private Button _newDeckButton;

    public override void Refresh()
    {
      base.Refresh();
      SetDeckSelectorsPossibleDecks();
      UpdateCardsCounters();
    }

    private void UpdateCardsCounters()
    {
      foreach (BasicMenuButton button in ClassSelector.Buttons)
      {
        ClassSelectorButton classButton = button as ClassSelectorButton;
        if (classButton != null)
          classButton.UpdateCardsCountText();
      }
    }

    protected override void ClassSelectedHandler()
    {
      // Parked at the end first, so it is out of the way before the deck buttons are built and the
      // insert index is computed.
      _newDeckButton.transform.SetAsLastSibling();
      bool showNewDeckButton = false;
      int totalButtonsCount = 0;
      if(ClassSelector.SelectedCharacterType != CharacterClassType.None)
      {
        CreateDeckButtons();
        DeckSelectorModule activeDeckSelector = GetActiveDeckSelector();
        showNewDeckButton = activeDeckSelector.CanCreateNewDeck();
        totalButtonsCount = activeDeckSelector.Buttons.Count;
      }
      
      _newDeckButton.gameObject.SetActive(showNewDeckButton);
			if (showNewDeckButton)
			{
				totalButtonsCount += 1;
				// The index is the class index plus the deck count plus one: with the class at 1
				// and 3 decks it goes to 5.
				_newDeckButton.transform.SetSiblingIndex(ClassSelector.SelectedButton.transform.GetSiblingIndex() + totalButtonsCount);
			}

			// With no class selected this is 0, which collapses the background.
			ComputeSelectedClassSubButtonsBackground(totalButtonsCount);
    }

    protected override void SelectedClassTappedAgainHandler()
    {
      base.SelectedClassTappedAgainHandler();

      DeckSelectorModule deckSelector = GetActiveDeckSelector();
      // Acts as a toggle: an open list is destroyed and the New Deck button hidden, while an empty
      // one is rebuilt through ClassSelectedHandler.
      if(deckSelector.Buttons.Count > 0)
      {
        deckSelector.DestroyAllButtons();
        ComputeSelectedClassSubButtonsBackground(0);

        _newDeckButton.transform.SetAsLastSibling();
        _newDeckButton.gameObject.SetActive(false);
      }
      else
      {
        ClassSelectedHandler();
      }
    }

    public Button NewDeckButton
    {
      get { return _newDeckButton; }
    }

    public Button.ButtonClickedEvent NewDeckButtonClickedEvent
    {
      get { return _newDeckButton.onClick; }
    }

    /// <summary>
    /// Unlocks only the matching class button and locks all the others.
    /// </summary>
    public void DisableAllClassesButtonsBut(CharacterClassType characterClassType)
    {
      foreach (BasicMenuButton button in ClassSelector.Buttons)
      {
        ClassSelectorButton classButton = button as ClassSelectorButton;
        if (classButton != null)
        {
          if (classButton.ClassType == characterClassType)
            classButton.Unlock();
          else
            classButton.Lock();
        }
      }
    }

    /// <summary>
    /// Only buttons held by the deck selector are disabled; the New Deck button is a separate
    /// object and stays usable.
    /// </summary>
    public void DisableAllDeckButtonsButNewDeck()
    {
      DeckSelectorModule activeDeckSelector = GetActiveDeckSelector();
      if (activeDeckSelector != null)
      {
        activeDeckSelector.EnableButtons(false);
      }
    }
  }
}
