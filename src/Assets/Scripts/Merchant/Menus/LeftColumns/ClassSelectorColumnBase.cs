/*
 * Shared base for class-selector columns. Awake routes the module's selection callbacks to the
 * abstract ClassSelectedHandler and the virtual tapped-again handler. It also forwards each class
 * button's DeckSelectorModule selection as DeckSelectedEvent. Show rechecks class validity and
 * gives each class's deck selector the session decks of that class, filtered by
 * ShouldShowButtonForDeck. _deckButton is a hidden template cloned when deck buttons are created.
 */
using System.Collections.Generic;
using Assets.Scripts.DataHolders;
using Assets.Scripts.Mono.Menus.Components;
using Assets.Scripts.Mono.Menus.Modules;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Menus.LeftColumns
{
  public abstract class ClassSelectorColumnBase : LeftColumn
  {
    [SerializeField]
    private ClassSelectorModule _classSelector;
    [SerializeField]
    private Button _deckButton;
    [SerializeField]
    private GridLayoutGroup _buttonsGrid;

    public ClassSelectorModule ClassSelector
    {
      get { return _classSelector; }
    }

    public UnityAction ClassSelectedAction
    {
      get { return _classSelector.ButtonSelectedAction; }
      set { _classSelector.ButtonSelectedAction = value; }
    }

    /// <summary>
    /// Created in Awake, so it is null before then.
    /// </summary>
    public UnityEvent DeckSelectedEvent { get; private set; }

    public DeckSelectorModule GetActiveDeckSelector()
    {
      // Each class button carries its own DeckSelectorModule; with no class selected the result is
      // null.
      if (_classSelector.SelectedButton != null)
        return _classSelector.SelectedButton.GetComponent<DeckSelectorModule>();

      return null;
    }

    protected virtual void Awake()
    {
      _classSelector.ButtonSelectedAction += ClassSelectedHandler;
      _classSelector.SelectedButtonTappedAgainAction += SelectedClassTappedAgainHandler;

      // Hidden because it serves only as the template passed to CreateDeckButtons.
      _deckButton.gameObject.SetActive(false);

      DeckSelectedEvent = new UnityEvent();
      // Only class buttons present at Awake are hooked; buttons with no DeckSelectorModule are
      // skipped.
      foreach (BasicMenuButton button in ClassSelector.Buttons)
      {
        DeckSelectorModule deckSelector = button.GetComponent<DeckSelectorModule>();
        if (deckSelector != null)
          deckSelector.ButtonSelectedAction += DeckSelectedHandler;
      }
    }

    public override void Show()
    {
      base.Show();
      _classSelector.CheckClassValidities();
      SetDeckSelectorsPossibleDecks();
    }

    protected abstract void ClassSelectedHandler();

    public ClassSelectorButton GetClassButton(CharacterClassType characterClassType)
    {
      return _classSelector.GetButtonForClass(characterClassType);
    }

    protected void ComputeSelectedClassSubButtonsBackground(int btnsCount)
    {
      // The grid's vertical spacing is passed so the background can account for the gaps between
      // sub-buttons.
      ClassSelector.SelectedButton.ComputeSubButtonsBackground(btnsCount, _buttonsGrid.spacing.y);
    }

    protected void CreateDeckButtons()
    {
      DeckSelectorModule activeDeckSelector = GetActiveDeckSelector();
      // Requires a selected class, since otherwise activeDeckSelector is null.
      activeDeckSelector.CreateDeckButtons(_deckButton);
    }

    protected void SetDeckSelectorsPossibleDecks()
    {
      foreach (BasicMenuButton button in ClassSelector.Buttons)
      {
        ClassSelectorButton classSelectorButton = button as ClassSelectorButton;
        if (classSelectorButton != null)
        {
          DeckSelectorModule deckSelector = button.GetComponent<DeckSelectorModule>();
          // Unity's bool conversion is false for a missing or destroyed component.
          if (deckSelector)
          {
            List<DeckHolder> decks =
              Menu.ClientProfileSession.DecksCollection.FindAll(
                deck => deck.Class == classSelectorButton.ClassType && ShouldShowButtonForDeck(deck));
            deckSelector.SetPossibleDecks(decks.ToArray());
          }
        }
      }
    }

    protected virtual bool ShouldShowButtonForDeck(DeckHolder deck)
    {
      return true;
    }

    private void DeckSelectedHandler()
    {
      DeckSelectedEvent.Invoke();
    }

    /// <summary>
    /// No action by default; subclasses override it to react when the selected class is tapped
    /// again.
    /// </summary>
    protected virtual void SelectedClassTappedAgainHandler()
    {

    }
  }
}
