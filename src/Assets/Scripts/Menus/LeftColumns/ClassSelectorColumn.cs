/*
 * Class column with two layouts. In Deck mode, picking a class lists only its valid decks beneath
 * it. In Customize mode, the costume, statistics and fury buttons are slotted directly under the
 * selected class. SetSelectorMode picks the layout and turns level info on or off. The base class
 * calls ClassSelectedHandler on each class selection, and that handler arranges the sub-buttons
 * and sizes their background.
 */
using Assets.Scripts.DataHolders;
using Assets.Scripts.Mono.Menus.Components;
using Assets.Scripts.Mono.Menus.Modules;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Menus.LeftColumns
{
  public class ClassSelectorColumn : ClassSelectorColumnBase
  {
    public enum ClassSelectorMode
    {
      None,
      Deck,
      Customize
    }

    [SerializeField]
    private Button _furyButton;
    [SerializeField]
    private Button _costumeButton;
    [SerializeField]
    private Button _statisticsButton;

    /// <summary>
    /// Starts as None, so ClassSelectedHandler does nothing until a mode is set.
    /// </summary>
    private ClassSelectorMode _mode;

    public Button.ButtonClickedEvent FuryButtonClickedEvent
    {
      get { return _furyButton.onClick; }
    }

    public Button.ButtonClickedEvent CostumeButtonClickedEvent
    {
      get { return _costumeButton.onClick; }
    }

    public Button.ButtonClickedEvent StatisticsButtonClickedEvent
    {
      get { return _statisticsButton.onClick; }
    }

    public void SetSelectorMode(ClassSelectorMode mode)
    {
      _mode = mode;
      switch(_mode)
      {
        case ClassSelectorMode.Deck:
          ActivateCustomizeButtons(false);
          ActivateLvelInfo(true);
          break;
        case ClassSelectorMode.Customize:
          ActivateCustomizeButtons(true);
          ActivateLvelInfo(true);
          break;
        // None hides level info but leaves the customize buttons in whatever state they were in.
        case ClassSelectorMode.None:
          ActivateLvelInfo(false);
          break;
        default:
          Debug.LogWarningFormat("ClassSelectorColumn :: {0} mode is not managed yet!", mode.ToString());
          break;
      }
    }

    public void SelectClass(CharacterClassType characterClassType)
    {
      ClassSelector.SelectClass(characterClassType);
      BasicMenuButton newSelectedButton = ClassSelector.SelectedButton;
			SetScrollRectCenterToTransform(newSelectedButton.transform);
    }

    public void UnselectClass()
    {
      // GetActiveDeckSelector depends on the currently selected class button, so the deck selector
      // is looked up before the class is unselected.
      DeckSelectorModule deckSelector = GetActiveDeckSelector();
      if (deckSelector != null)
        deckSelector.UnSelectButton();

      ClassSelector.UnSelectButton();
    }

    private void ActivateCustomizeButtons(bool on)
    {
      _costumeButton.gameObject.SetActive(on);
			_statisticsButton.gameObject.SetActive(on);
			_furyButton.gameObject.SetActive(on);
    }

    private void ActivateLvelInfo(bool on)
    {
      ClassSelector.DisplayLevelInfo(on);
    }

    public void SelectDefaultDeck(DeckHolder previousSelection) 
    {
      DeckSelectorModule deckSelector = GetActiveDeckSelector();
      if (deckSelector != null)
      {
        deckSelector.SelectButton(previousSelection);
      }
    }

    protected override bool ShouldShowButtonForDeck(DeckHolder deck)
    {
      // Unlike the base class, which shows every deck, this column lists only decks the session
      // reports as Valid.
      return Menu.ClientProfileSession.ComputeDeckValidity(deck) == DeckValidity.Valid;
    }

    protected override void ClassSelectedHandler()
    {
      if (_mode == ClassSelectorMode.Customize)
      {
        // Moving the three buttons to the end first keeps them from sitting before the class
        // button, so the index read next is not thrown off by their old positions.
        _costumeButton.transform.SetAsLastSibling();
        _statisticsButton.transform.SetAsLastSibling();
        _furyButton.transform.SetAsLastSibling();
        int selectedClassButtonIndex = ClassSelector.SelectedButton.transform.GetSiblingIndex() + 1;

        // Three sub-buttons, matching the costume, statistics and fury buttons.
        ComputeSelectedClassSubButtonsBackground(3);

        // Each insert at the same index pushes the earlier one down: with the class at 2, the
        // final order is fury at 3, statistics at 4 and costume at 5.
        _costumeButton.transform.SetSiblingIndex(selectedClassButtonIndex);
        _statisticsButton.transform.SetSiblingIndex(selectedClassButtonIndex);
        _furyButton.transform.SetSiblingIndex(selectedClassButtonIndex);
      }
      else if(_mode == ClassSelectorMode.Deck)
      {
        CreateDeckButtons();
        DeckSelectorModule activeDeckSelector = GetActiveDeckSelector();
        // A class has just been selected here, so the selected button's deck selector is expected
        // to exist.
        ComputeSelectedClassSubButtonsBackground(activeDeckSelector.Buttons.Count);
      }
    }
  }
}
