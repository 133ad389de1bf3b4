/*
 * Runs the deck-building screen of the menu. It opens decks for editing, adds and removes cards by
 * drag or double click, renames and deletes decks through profile commands, and switches
 * collection views and filters. It also runs two step-counted onboarding sequences, deck building
 * and crafting, whose counters live on Menu.ClientProfileSession. Handlers share state through
 * _deckBuilderColumn.Deck, _currentCollectionOverviewBody, _activeBody, _activeColumn and
 * _currentBackAction. Server results come back in callbacks given to RequestDeckProfileCommand;
 * these clear the deck's Dirty flag, show an error popup on failure and always call
 * RevokeInfoPopup. Each onboarding step moves forward by incrementing its counter and then
 * re-running a check method that switches on the new value.
 */
using System;
using Assets.Scripts.Crafting;
using Assets.Scripts.DataHolders;
using Assets.Scripts.Localization;
using Assets.Scripts.Mono.AssetsLoading;
using Assets.Scripts.Mono.Common;
using Assets.Scripts.Mono.Menus.Components;
using Assets.Scripts.Mono.Menus.LeftColumns;
using Assets.Scripts.Mono.Menus.Modules;
using Assets.Scripts.Mono.Menus.Popups;
using Assets.Scripts.Mono.Menus.RightBodies;
using Assets.Scripts.NetworkClasses;
using UnityEngine;

namespace Assets.Scripts.Mono.Menus
{
    public partial class MenuUIManager : MenuManagerBase
    {
        /// <summary>
        /// Starts the drag-a-card tutorial step, called at the end of EditDeck. It runs only when
        /// the deck-builder counter is exactly 2 and the open deck is Custom. It locks the header,
        /// the deck-info button and the collection, and subscribes FirstCardDroppedHandler. It then
        /// queues two text boxes with ShowHandInputToDragCards as the callback. Once
        /// FirstCardDroppedHandler moves the counter to 3, later EditDeck calls return at the first
        /// check.
        /// </summary>
        private void CheckDeckbuildingOnboarding()
        {
            if (Menu.ClientProfileSession.DeckBuilderOnboarding != 2)
            {
                return;
            }

            if (_deckBuilderColumn.Deck.DeckType != DeckType.Custom)
            {
                return;
            }

            _menuSkeleton.Header.SetBackButtonInteractable(false);
            _menuSkeleton.Header.SetDeckButtonsInteractable(false);
            _deckBuilderColumn.SetViewDeckInfoBtnInteractable(false);
            // Collection input stays off until ShowHandInputToDragCards turns it back on, so the
            // player cannot act before the hint is shown.
            _currentCollectionOverviewBody.EnableInteractions(false);
            _currentCollectionOverviewBody.CardDragHandler.CardDroppedEvent.AddListener(FirstCardDroppedHandler);

            QueueTextToDisplay(ShowHandInputToDragCards, new QueuedTextBoxArgs(Strings.GetFormat(StringID.TUTO_ARM_DESC_DECKBUILDER_03, _deckBuilderColumn.Deck.Class.ToString())),
                new QueuedTextBoxArgs(Strings.Get(StringID.TUTO_ARM_DESC_DECKBUILDER_04), ScreenPosition.BottomLeft));
        }

        /// <summary>
        /// First deck-builder popup. "Later" jumps the counter straight to 2, while "Build"
        /// increments it by one and continues the collection onboarding.
        /// </summary>
        private void OpenDeckBuilderFirstTimePopup()
        {
            var tutoTitle = Strings.Get(StringID.TUTO_ARM_TITLE_DECKBUILDER_BUILD);
            var tutoDesc = Strings.Get(StringID.TUTO_ARM_DESC_DECKBUILDER_01);
            var tutoPopup = GenericPopup.OpenPopup(tutoTitle, tutoDesc, EPopupType.Confirm);
            tutoPopup.SetDismissAction(SkipFirstDeckBuilderSteps, Strings.Get(StringID.TUTO_ARM_BTN_DECKBUILDER_LATER));
            tutoPopup.SetConfirmAction(GoToNextDeckBuilderStep, Strings.Get(StringID.TUTO_ARM_BTN_DECKBUILDER_BUILD));
        }

        private void GoToNextDeckBuilderStep()
        {
            // The increment must come first, because CheckCardsCollectionOnboarding reads the
            // counter to choose the next step.
            ++Menu.ClientProfileSession.DeckBuilderOnboarding;
            CheckCardsCollectionOnboarding();
        }

        private void SkipFirstDeckBuilderSteps()
        {
            // Skipping moves straight to 2, which bypasses the class and new-deck steps.
            // CheckDeckbuildingOnboarding still runs the drag step the next time a custom deck is
            // edited.
            Menu.ClientProfileSession.DeckBuilderOnboarding = 2;
        }

        /// <summary>
        /// Onboarding step that leaves only the Ninja class button enabled. The pointing hand is
        /// shown only if GetClassButton returns a button.
        /// </summary>
        private void HighlightNinjaButton()
        {
            _cardCollectionClassSelectorColumn.DisableAllClassesButtonsBut(CharacterClassType.Ninja);
            var ninjaButton = _cardCollectionClassSelectorColumn.GetClassButton(CharacterClassType.Ninja);
            if (ninjaButton != null)
            {
                ShowPressingHandOnButton(ninjaButton.Btn);
            }
        }

        /// <summary>
        /// Onboarding response to the first class pick. It leaves only the new-deck button enabled,
        /// points the hand at it and removes the current text box.
        /// </summary>
        private void FirstClassSelectedForDeckHandler()
        {
            _cardCollectionClassSelectorColumn.DisableAllDeckButtonsButNewDeck();
            ShowPressingHandOnButton(_cardCollectionClassSelectorColumn.NewDeckButton);
            DestroyTextbox();
        }

        private void ClassSelectedForDeckHandler()
        {
            LoadCardsCollectionForSelectedClass();
        }

        /// <summary>
        /// Handles a deck selection in two independent contexts, each chosen by the runtime type of
        /// the active body or column, so both can run on one call. With a ClassInfoBody active,
        /// only the shown deck name is updated, and a null selection is ignored. The column type
        /// check only decides whether to open the editor; the deck itself is read from
        /// _cardCollectionClassSelectorColumn.
        /// </summary>
        private void DeckSelectedHandler()
        {
            var activeDeckInfoBody = _activeBody as ClassInfoBody;
            if (activeDeckInfoBody != null)
            {
                var deckSelector = _classSelectorColumn.GetActiveDeckSelector();
                var deck = deckSelector.SelectedDeck;
                if (deck != null)
                {
                    activeDeckInfoBody.SetSelectedDeckName(deck.DisplayedName);
                }
            }

            var collectionColumn = _activeColumn as CardCollectionClassSelectorColumn;
            if (collectionColumn != null)
            {
                var activeDeckSelector = _cardCollectionClassSelectorColumn.GetActiveDeckSelector();
                EditDeck(activeDeckSelector.SelectedDeck);
            }
        }

        /// <summary>
        /// One-shot handler for the first new-deck click. It unsubscribes both first-time handlers
        /// so they never fire again and removes the hand. It sets the counter to 2, the value
        /// CheckDeckbuildingOnboarding waits for when the new deck opens.
        /// </summary>
        private void FirstNewDeckButtonHandler()
        {
            _cardCollectionClassSelectorColumn.ClassSelectedAction -= FirstClassSelectedForDeckHandler;
            _cardCollectionClassSelectorColumn.NewDeckButtonClickedEvent.RemoveListener(FirstNewDeckButtonHandler);
            DestroyPressingHand();
            Menu.ClientProfileSession.DeckBuilderOnboarding = 2;
        }

        /// <summary>
        /// Builds a Custom deck for the class selected in the collection column, named with the
        /// localized class name, and asks the server to create it.
        /// </summary>
        private void NewDeckButtonHandler()
        {
            var characterClass = _cardCollectionClassSelectorColumn.ClassSelector.SelectedCharacterType;
            var deck = new DeckHolder
            {
                Class = characterClass,
                DeckType = DeckType.Custom,
                Name = Strings.GetFormat(StringID.DECKBUILDER_DESC_NEW_CLASS_DECK, Strings.GetCharacterClassLocalizedName(characterClass))
            };

            var command = new CreateDeckProfileCommand {Deck = deck};
            // The lambda captures this local deck instance, so on success EditDeck opens exactly
            // the object that was sent.
            RequestDeckProfileCommand(command, (sender, args) => DeckCreatedHandler(deck, args));
        }

        /// <summary>
        /// Result of the create command. Any deck still held by the column has its Dirty flag
        /// cleared first, whatever the outcome. Only on success does the new deck open in the
        /// editor; failure is logged and shown as an error popup.
        /// </summary>
        private void DeckCreatedHandler(DeckHolder deck, NodeProfileEventArgs args)
        {
            if (_deckBuilderColumn.Deck != null
            &&  _deckBuilderColumn.Deck.Dirty == true)
            {
                _deckBuilderColumn.Deck.Dirty = false;
            }

            if (args.success)
            {
                Debug.Log("DeckBuilder - Deck properly created!");
                EditDeck(deck);
            }
            else
            {
                Debug.LogErrorFormat("DeckBuilder - Deck creation failed! Error({0}): {1}", args.errorCode.ToString(), args.errorMessage);
                GenericPopup.OpenPopupError();
            }

            RevokeInfoPopup();
        }

        /// <summary>
        /// Toggle for the deck-info view. The column's ViewDeckInfoButtonOn state decides whether
        /// to open the information body for the current deck or to return to the collection.
        /// </summary>
        private void ViewDeckInformationButtonHandler()
        {
            if (_deckBuilderColumn.ViewDeckInfoButtonOn)
            {
                ViewDeckInformation(_deckBuilderColumn.Deck);
            }
            else
            {
                BackFromDeckInformation();
            }
        }

        /// <summary>
        /// Opens the zoom view for a clicked card, and does nothing while a zoom is already open.
        /// New-card flags are kept per card id and per foil or regular variant, so zooming a foil
        /// clears only the foil flag. The Android back listener it pushes is
        /// CardZoomOverlayClickedHandler, which undoes the display and blur done here.
        /// </summary>
        private void CardClickedHandler(Card2d card2D)
        {
            if (_cardZoomModule.IsOpened)
            {
                return;
            }

            _cardZoomModule.Display(card2D.CardId, card2D.IsFoil);
            _menuSkeleton.BlurCameraView(true);
            SoundManager.Instance.PlaySound(GameSound.DeckBuilderCardZoom);

            var cardId = card2D.CardId;
            var cardAltRarity = card2D.IsFoil ? CardAlternateRarity.Foil : CardAlternateRarity.Regular;
            if (Menu.ClientProfileSession.IsNewCard(cardId, cardAltRarity))
            {
                Menu.ClientProfileSession.UnsetCardAsNew(cardId, cardAltRarity);
                card2D.ActivateNewCardIndicator(false);
            }

            CheckCraftOnboarding();
            MsdkHandler.Instance.PushAndroidBackKeyListner(CardZoomOverlayClickedHandler, false);
        }

        /// <summary>
        /// Double click adds or removes one copy. Nothing happens when no deck is open or the deck
        /// is Basic. A collection card is added only if CouldBeAddedToDeck allows it, while a deck
        /// card is removed without any further check.
        /// </summary>
        private void CardDoubleClickedHandler(Card2d card2D)
        {
            if (_deckBuilderColumn.Deck == null || _deckBuilderColumn.Deck.DeckType == DeckType.Basic)
            {
                return;
            }

            if (card2D.Type == Card2d.FromType.Collection && _currentCollectionOverviewBody.CouldBeAddedToDeck(card2D.CardId, card2D.IsFoil))
            {
                AddCardToDeck(card2D.CardId, card2D.IsFoil);
            }
            else if (card2D.Type == Card2d.FromType.Deck)
            {
                RemoveCardFromDeck(card2D.CardId, card2D.IsFoil);
            }
        }

        /// <summary>
        /// Crafting onboarding as a state machine on CraftingOnboarding. Values 0 to 4 each have a
        /// step and any other value does nothing. NextCraftingStep and EndCraftOnboarding move the
        /// counter forward.
        /// </summary>
        private void CheckCraftOnboarding()
        {
            switch (Menu.ClientProfileSession.CraftingOnboarding)
            {
                case 0:
                    var quantity = Menu.ClientProfileSession.CardsCollection.GetCardQuantity(_cardZoomModule.SelectedCardId, _cardZoomModule.SelectedCardAlternateRarity);
                    // Step 0 starts only on a card the player owns more than two copies of and may
                    // destroy. For example, 3 copies qualify and 2 do not. With more than two
                    // copies, CraftDestroyCardButtonHandler destroys without a confirmation popup.
                    if (quantity > 2 && (_cardZoomModule.GetCardDestructionValidity() == ECraftValidity.Valid))
                    {
                        // Zoom overlay and buttons are locked and the Android back key is
                        // disabled, so the text sequence cannot be dismissed early. Case 4 turns
                        // the back key on again.
                        _cardZoomModule.Overlay.interactable = false;
                        _cardZoomModule.SetButtonsInteractable(false);
                        _cardZoomModule.HideTips();
                        var nextSteps = new[] {new QueuedTextBoxArgs(Strings.Get(StringID.TUTO_ARM_DESC_CRAFTING_01), ScreenPosition.TopRight, _cardZoomModule.CanvasRoot), new QueuedTextBoxArgs(Strings.Get(StringID.TUTO_ARM_DESC_CRAFTING_02), ScreenPosition.TopRight, _cardZoomModule.CanvasRoot),
                            new QueuedTextBoxArgs(Strings.Get(StringID.TUTO_ARM_DESC_CRAFTING_03), ScreenPosition.TopRight, _cardZoomModule.CanvasRoot)
                        };
                        QueueTextToDisplay(NextCraftingStep, nextSteps);
                        MsdkHandler.Instance.DisableAndroidBackKey();
                    }
                    break;
                // Step 1 leaves only the craft button usable, and clicking it advances to step 2.
                case 1:
                    ShowPressingHandOnButton(_cardZoomModule.CraftButton);
                    _cardZoomModule.EnableCraftingButtonOnly();
                    _cardZoomModule.CraftButton.onClick.AddListener(NextCraftingStep);
                    break;
                case 2:
                    DestroyPressingHand();
                    // The listener is removed so further craft clicks no longer advance the
                    // tutorial.
                    _cardZoomModule.CraftButton.onClick.RemoveListener(NextCraftingStep);
                    ShowTextBoxAt(Strings.Get(StringID.TUTO_ARM_DESC_CRAFTING_04), ScreenPosition.TopRight, _cardZoomModule.CanvasRoot, ShowDestroyCardButton);
                    break;
                // Step 3 gives back all zoom buttons and shows the final text, which ends in
                // EndCraftOnboarding.
                case 3:
                    _cardZoomModule.SetButtonsInteractable(true);
                    DestroyPressingHand();
                    ShowTextBoxAt(Strings.Get(StringID.TUTO_ARM_DESC_CRAFTING_05), ScreenPosition.TopRight, _cardZoomModule.CanvasRoot, EndCraftOnboarding);
                    break;
                // Step 4 is reached through EndCraftOnboarding's increment. Since that method does
                // not call this check, the back key comes back on the next CheckCraftOnboarding
                // call, such as the next card click.
                case 4:
                    MsdkHandler.Instance.EnableAndroidBackKey();
                    break;
            }
        }
        
        /// <summary>
        /// Increments first, then re-runs the check so the switch acts on the new step.
        /// </summary>
        private void NextCraftingStep()
        {
            ++Menu.ClientProfileSession.CraftingOnboarding;
            CheckCraftOnboarding();
        }

        /// <summary>
        /// Finishes crafting onboarding. It makes the overlay clickable again and registers a
        /// one-shot listener that removes the last text box on the first overlay click.
        /// </summary>
        private void EndCraftOnboarding()
        {
            _cardZoomModule.Overlay.interactable = true;
            _cardZoomModule.OverlayClickedEvent.AddListener(FirstCardZoomOverlayClickedHandler);

            CloseTextBoxOnNextInput();
            ++Menu.ClientProfileSession.CraftingOnboarding;
        }

        private void FirstCardZoomOverlayClickedHandler()
        {
            DestroyTextbox();
            _cardZoomModule.OverlayClickedEvent.RemoveListener(FirstCardZoomOverlayClickedHandler);
        }

        /// <summary>
        /// Closes the zoom and removes the blur, reversing what CardClickedHandler did. It is also
        /// the Android back-key listener pushed there.
        /// </summary>
        private void CardZoomOverlayClickedHandler()
        {
            _cardZoomModule.Hide();
            _menuSkeleton.BlurCameraView(false);
        }

        /// <summary>
        /// Animates a hand from the collection card at index 1 to the deck column. The x coordinate
        /// changes while y and z are kept, so a card at (300, 500) with the column at x 100 drags
        /// to (100, 500). Interactions are enabled but card clicks are not, so only dragging works.
        /// </summary>
        private void ShowHandInputToDragCards()
        {
            var firstCardInCollection = _currentCollectionOverviewBody.GetCard(1);
            var drawingTransform = firstCardInCollection.transform;
            var drawingPosition = drawingTransform.position;
            var dragPosition = drawingPosition;
            dragPosition.x = _deckBuilderColumn.transform.position.x;
            ShowMovingHand(drawingPosition, dragPosition);
            _currentCollectionOverviewBody.CardDragHandler.CardDraggingEvent.AddListener(FirstCardDragHandler);
            _currentCollectionOverviewBody.EnableInteractions(true);
            _currentCollectionOverviewBody.EnableClickOnCards(false);
        }

        /// <summary>
        /// Any drop ends the drag tutorial, wherever the card lands. The counter moves from 2 to 3,
        /// the locks set in CheckDeckbuildingOnboarding are undone and both one-shot listeners are
        /// removed.
        /// </summary>
        private void FirstCardDroppedHandler(DraggableCard draggableCard)
        {
            ++Menu.ClientProfileSession.DeckBuilderOnboarding;
            _menuSkeleton.Header.SetBackButtonInteractable(true);
            _menuSkeleton.Header.SetDeckButtonsInteractable(true);
            _cardCollectionClassSelectorColumn.ClassSelector.CheckClassValidities();
            _currentCollectionOverviewBody.CardDragHandler.CardDroppedEvent.RemoveListener(FirstCardDroppedHandler);
            _currentCollectionOverviewBody.CardDragHandler.CardDraggingEvent.RemoveListener(FirstCardDragHandler);
            _currentCollectionOverviewBody.EnableClickOnCards(true);
            _deckBuilderColumn.SetViewDeckInfoBtnInteractable(true);
            DestroyMovingHand();
            DestroyTextbox();
        }

        private void CardDroppedHandler(DraggableCard draggableCard)
        {
            CardDroppedInDeckEdition(draggableCard);
        }

        /// <summary>
        /// The hand keeps animating until it has looped at least twice. After that, the next drag
        /// event removes it and unsubscribes this listener. Drags made before the second loop leave
        /// the hand in place.
        /// </summary>
        private void FirstCardDragHandler(DraggableCard draggableCard)
        {
            if (_movingHand != null && _movingHand.LoopsCount >= 2)
            {
                _currentCollectionOverviewBody.CardDragHandler.CardDraggingEvent.RemoveListener(FirstCardDragHandler);
                DestroyMovingHand();
            }
        }

        /// <summary>
        /// When a drag starts from the deck column while the deck-info body is shown, the
        /// collection body comes back so the card has a drop target.
        /// </summary>
        private void CardDragFromDeckbuilderColumnBeganHandler()
        {
            if (_activeBody == _deckInformationBody)
            {
                BackFromDeckInformation();
            }
        }

        private void CardDragFromCollectionBeganHandler()
        {
            // While the filter column is open, the back action installed by ToggleFilterColumn
            // restores the previous column, so the card can be dropped into the deck.
            if (_activeColumn == _filterSelectorColumn)
            {
                _currentBackAction.Invoke();
            }
        }

        /// <summary>
        /// Switches the dragged visual to a mini card over the deck list and to a full card over
        /// the collection. Anywhere else, the current visual is kept.
        /// </summary>
        private void CardDraggingHandler(DraggableCard draggableCard)
        {
            if (RectTransformUtility.RectangleContainsScreenPoint(_deckBuilderColumn.ScrollRectTransform, draggableCard.DraggedCardPosition))
            {
                draggableCard.ActivateDraggedMiniCard();
            }
            else if (RectTransformUtility.RectangleContainsScreenPoint(_currentCollectionOverviewBody.ScrollRectTransform, draggableCard.DraggedCardPosition))
            {
                draggableCard.ActivateDraggedGraphicCard();
            }
        }

        /// <summary>
        /// Opens the rename prompt filled with the current deck name. DeckNameChosenHandler runs on
        /// confirm.
        /// </summary>
        private void EditDeckNameButtonHandler()
        {
            var cancelTxt = Strings.Get(StringID.DECKBUILDER_TITLE_EDIT_DECK_NAME);
            _promptTextPopup.Display(Strings.Get(StringID.DECKVIEWER_POPUP_EDITNAME_DECKNAME), cancelTxt, 16);
            _promptTextPopup.SetEntry(_deckBuilderColumn.Deck.Name);
            _promptTextPopup.ActivateCloseButton(true);
            _promptTextPopup.SetConfirmAction(DeckNameChosenHandler);
        }

        private void DeckNameChosenHandler()
        {
            // The name is set on the local deck before the modify command is sent, so the column
            // holds the new name while the request is in flight.
            _deckBuilderColumn.Deck.Name = _promptTextPopup.InputValue;
            var command = new ModifyDeckProfileCommand {Deck = _deckBuilderColumn.Deck};
            RequestDeckProfileCommand(command, DeckNameConfirmedHandler);
        }

        /// <summary>
        /// Result of the rename. Only on success is Dirty cleared and the name refreshed in both
        /// the information body and the column, and a null deck skips that refresh.
        /// </summary>
        private void DeckNameConfirmedHandler(object sender, NodeProfileEventArgs args)
        {
            if (args.success)
            {
                if (_deckBuilderColumn.Deck != null)
                {
                    _deckBuilderColumn.Deck.Dirty = false;
                    _deckInformationBody.UpdateDeckName();
                    _deckBuilderColumn.UpdateDeckNameText();
                }

                Debug.Log("DeckBuilder - Deck command properly executed!");
            }
            else
            {
                Debug.LogErrorFormat("DeckBuilder - Deck command failed! Error({0}): {1}", args.errorCode.ToString(), args.errorMessage);
                GenericPopup.OpenPopupError();
            }

            RevokeInfoPopup();
        }

        /// <summary>
        /// Asks for delete confirmation using the deck shown in the information body, and sends the
        /// delete command on "yes".
        /// </summary>
        private void DeleteDeckButtonHandler()
        {
            var deckName = _deckInformationBody.Deck.DisplayedName;
            var deletionMessage = Strings.GetFormat(StringID.DECKBUILDER_DESC_DELETE_CONFIRM, deckName);
            var deletePopup = GenericPopup.OpenPopup(Strings.Get(StringID.DECKBUILDER_BTN_DELETE_DECK), deletionMessage, EPopupType.Confirm);
            deletePopup.SetDismissText(Strings.Get(StringID.GENERAL_BTN_NO));
            deletePopup.SetConfirmAction(DeleteDeckConfirmationButtonHandler, Strings.Get(StringID.GENERAL_BTN_YES));
        }

        private void DeleteDeckConfirmationButtonHandler()
        {
            var command = new DeleteDeckProfileCommand {DeckId = _deckInformationBody.Deck.Id};
            RequestDeckProfileCommand(command, DeckDeletedHandler);
        }

        /// <summary>
        /// Result of the save sent by BackFromDeckEdition. Dirty is cleared and the deck is left
        /// whether the save succeeded or failed; failure only adds an error popup.
        /// </summary>
        private void DeckModifiedHandler(object sender, NodeProfileEventArgs eventArgs)
        {
            if (_deckBuilderColumn.Deck != null &&
                _deckBuilderColumn.Deck.Dirty == true)
            {
                _deckBuilderColumn.Deck.Dirty = false;
            }

            if (eventArgs.success)
            {
                Debug.Log("DeckBuilder - Deck properly modified!");
            }
            else
            {
                Debug.LogErrorFormat("DeckBuilder - Deck modification failed! Error({0}): {1}", eventArgs.errorCode.ToString(), eventArgs.errorMessage);
                GenericPopup.OpenPopupError();
            }

            RevokeInfoPopup();
            LeaveCurrentDeck();
        }

        private void DeckDeletedHandler(object sender, NodeProfileEventArgs eventArgs)
        {
            // Clearing Dirty on success makes BackFromDeckEdition leave directly instead of
            // sending a modify command for a deck that no longer exists.
            if (eventArgs.success)
            {
                if (_deckBuilderColumn.Deck != null)
                {
                    _deckBuilderColumn.Deck.Dirty = false;
                }

                _deckBuilderColumn.ViewDeckInfoButtonOn = false;
                BackFromDeckEdition();
                Debug.Log("DeckBuilder - Deck properly deleted!");
            }
            else
            {
                Debug.LogErrorFormat("DeckBuilder - Deck deletion failed! Error({0}): {1}", eventArgs.errorCode.ToString(), eventArgs.errorMessage);
                GenericPopup.OpenPopupError();
            }

            RevokeInfoPopup();
            // Two back-key listeners are popped after every delete result, success or failure.
            MsdkHandler.Instance.PopAndroidBackKeyListner();
            MsdkHandler.Instance.PopAndroidBackKeyListner();
        }

        /// <summary>
        /// Loads the card art bundle for the newly selected class. The old class's bundle is
        /// unloaded only when the class changes and the old value is a specific class: going from
        /// Any to Ninja unloads nothing, while going from Ninja to another class unloads Ninja. If
        /// the new bundle is missing, a loading screen shows until DeckbuilderSpecificCardsLoaded
        /// is called.
        /// </summary>
        private void LoadCardsCollectionForSelectedClass()
        {
            var newClass = _cardCollectionClassSelectorColumn.ClassSelector.SelectedCharacterType;
            var oldClass = _currentCollectionOverviewBody.FilteredClass;
            if (oldClass != newClass && oldClass != CharacterClassType.Any && oldClass != CharacterClassType.None)
            {
                AssetLoadingUtilities.UnloadCardLocketsBundle(oldClass);
            }

            if (AssetLoadingUtilities.IsCardLocketsBundleLoaded(newClass))
            {
                _currentCollectionOverviewBody.LoadCardsForClass(newClass);
            }
            else
            {
                ShowLoading(true);
                AssetLoadingUtilities.LoadCardLocketsBundle(newClass, DeckbuilderSpecificCardsLoaded);
            }
        }

        /// <summary>
        /// Opens a deck in the editor. Only non-Basic decks get the labelled save-and-exit back
        /// button. The deck is set on the column before the collection loads it, and the onboarding
        /// check runs last because it reads _deckBuilderColumn.Deck.
        /// </summary>
        private void EditDeck(DeckHolder deck)
        {
            SetBackAction(BackFromDeckEdition);
            SetColumn(_deckBuilderColumn);
            SetHeaderTitle(Strings.Get(StringID.DECKBUILDER_TITLE_DECBUILDER));
            if (deck.DeckType != DeckType.Basic)
            {
                _menuSkeleton.Header.ActivateLabelledBackButton(Strings.Get(StringID.DECKBUILDER_BTN_SAVE_EXIT));
            }

            _deckBuilderColumn.SetDeck(deck);
            _currentCollectionOverviewBody.LoadCardsForDeck(deck);
            _currentCollectionOverviewBody.ShowUneditableDeckText(deck.DeckType == DeckType.Basic);

            CheckDeckbuildingOnboarding();
        }

        /// <summary>
        /// Shows the deck information body with an icon back button that returns through
        /// BackFromDeckInformation.
        /// </summary>
        private void ViewDeckInformation(DeckHolder deck)
        {
            SetBody(_deckInformationBody);
            SetBackAction(BackFromDeckInformation);
            _menuSkeleton.Header.ActivateIconBackButton();
            _deckInformationBody.SetDeck(deck);
        }

        /// <summary>
        /// Toggles between the big and mini collection bodies. The old body forgets its deck, and
        /// the new one loads the open deck, or the selected class when no deck is open.
        /// </summary>
        private void SwitchCollectionView()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);
            var previousCollectionView = _currentCollectionOverviewBody;
            var usedBig = (previousCollectionView == _bigCardCollectionOverviewBody);
            _currentCollectionOverviewBody = usedBig ? _miniCardCollectionOverviewBody : _bigCardCollectionOverviewBody;
            previousCollectionView.ForgetDeck();
            SetBody(_currentCollectionOverviewBody);
            if (_deckBuilderColumn.Deck != null)
            {
                _currentCollectionOverviewBody.LoadCardsForDeck(_deckBuilderColumn.Deck);
            }
            else
            {
                _currentCollectionOverviewBody.LoadCardsForClass(_cardCollectionClassSelectorColumn.ClassSelector.SelectedCharacterType);
            }

            // Stores 1 when switching from big to mini and 0 when switching from mini to big, so
            // the value matches the new view.
            PlayerPrefs.SetInt("UseMiniCardsCollection", usedBig ? 1 : 0);
        }

        /// <summary>
        /// Opens the filter column, or closes it if already open. On opening, the previous column
        /// and back action are captured in a closure so BackFromFilterColumn can restore them. A
        /// second press invokes that closure through _currentBackAction.
        /// </summary>
        private void ToggleFilterColumn()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);
            if (_activeColumn != _filterSelectorColumn)
            {
                if (_activeBody == _deckInformationBody)
                {
                    BackFromDeckInformation();
                }

                var previousColumn = _activeColumn;
                var previousBackAction = _currentBackAction;
                SetBackAction(() => BackFromFilterColumn(previousColumn, previousBackAction));
                SetColumn(_filterSelectorColumn);
                _menuSkeleton.Header.ActivateIconBackButton();
            }
            else
            {
                _currentBackAction.Invoke();
            }
        }

        /// <summary>
        /// Restores the column and back action captured by ToggleFilterColumn and turns off the
        /// filter button. The labelled save-and-exit button comes back only when returning to the
        /// deck builder with a Custom deck, because opening filters switched to the icon button.
        /// </summary>
        private void BackFromFilterColumn(LeftColumn previousColumn, UnityEngine.Events.UnityAction previousBackAction)
        {
            SoundManager.Instance.PlaySound(GameSound.UIBackButton);
            SetColumn(previousColumn);
            SetBackAction(previousBackAction);
            _menuSkeleton.Header.SetFilterButtonState(false);

            var previousYear = previousColumn as DeckBuilderColumn;
            if (previousYear != null
            &&  _deckBuilderColumn.Deck != null
            &&  _deckBuilderColumn.Deck.DeckType == DeckType.Custom)
            {
                _menuSkeleton.Header.ActivateLabelledBackButton(Strings.Get(StringID.DECKBUILDER_BTN_SAVE_EXIT));
            }
        }

        private void ShowAllCardsButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);
            // Inverts the header's ShowAllCards state to get the ownership filter. The
            // active-filter indicator is not refreshed on this path.
            ApplyFilterByOwnership(!_menuSkeleton.Header.ShowAllCards);
        }

        private void ApplyFilterByOwnership(bool playerCardsOnly)
        {
            _currentCollectionOverviewBody.FilterByOwnership(playerCardsOnly);
        }

        private void ApplyFilterByName(string cardName)
        {
            _currentCollectionOverviewBody.FilterByName(cardName);
            OnFilterUpdated();
        }

        private void ApplyFilterByMana(int manaCost, bool on)
        {
            _currentCollectionOverviewBody.FilterByMana(manaCost, on);
            OnFilterUpdated();
        }

        private void ApplyFilterByCardType(CardType cardType, bool on)
        {
            _currentCollectionOverviewBody.FilterByCardType(cardType, on);
            OnFilterUpdated();
        }

        /// <summary>
        /// The parameterless overload always reloads the collection after clearing.
        /// </summary>
        private void ClearFilter()
        {
            ClearFilter(true);
        }

        private void ClearFilter(bool reloadCollection)
        {
            _currentCollectionOverviewBody.ClearFilter(reloadCollection);
            OnFilterUpdated();
        }

        /// <summary>
        /// Shows the header's active-filter indicator only while the current collection body
        /// reports a filter.
        /// </summary>
        private void OnFilterUpdated()
        {
            _menuSkeleton.Header.ActivateActiveFilterIndicator(_currentCollectionOverviewBody.IsFiltered);
        }

        /// <summary>
        /// Drop rule: a collection card is added only when released over the deck list, and a deck
        /// card is removed only when released over the collection. Any other drop position changes
        /// nothing.
        /// </summary>
        private void CardDroppedInDeckEdition(DraggableCard draggableCard)
        {
            if (draggableCard.Card2D.Type == Card2d.FromType.Collection)
            {
                if (RectTransformUtility.RectangleContainsScreenPoint(_deckBuilderColumn.ScrollRectTransform,
                    draggableCard.DraggedCardPosition))
                {
                    AddCardToDeck(draggableCard.Card2D.CardId, draggableCard.Card2D.IsFoil);
                }
            }
            else if (RectTransformUtility.RectangleContainsScreenPoint(_currentCollectionOverviewBody.ScrollRectTransform,
                draggableCard.DraggedCardPosition))
            {
                RemoveCardFromDeck(draggableCard.Card2D.CardId, draggableCard.Card2D.IsFoil);
            }
        }

        /// <summary>
        /// Every change to the deck list is followed by UpdateCardsValidity, so the collection
        /// reflects the copies now in the deck.
        /// </summary>
        private void AddCardToDeck(int cardId, bool isFoil)
        {
            SoundManager.Instance.PlaySound(GameSound.DeckBuilderCardAdded);
            _deckBuilderColumn.AddCardToDeck(cardId, isFoil);
            _currentCollectionOverviewBody.UpdateCardsValidity();
        }

        private void RemoveCardFromDeck(int cardId, bool isFoil)
        {
            SoundManager.Instance.PlaySound(GameSound.DeckBuilderCardRemoved);
            _deckBuilderColumn.RemoveCardFromDeck(cardId, isFoil);
            _currentCollectionOverviewBody.UpdateCardsValidity();
        }

        /// <summary>
        /// Back action of the editor. A Custom deck with Dirty set is saved first and left in
        /// DeckModifiedHandler. Basic or unchanged decks are left at once without a server call.
        /// </summary>
        private void BackFromDeckEdition()
        {
            SoundManager.Instance.PlaySound(GameSound.UIBackButton);
            var deck = _deckBuilderColumn.Deck;
            if (deck.DeckType == DeckType.Custom
            &&  deck.Dirty == true)
            {
                var command = new ModifyDeckProfileCommand {Deck = deck};
                RequestDeckProfileCommand(command, DeckModifiedHandler);
            }
            else
            {
                LeaveCurrentDeck();
            }
        }

        /// <summary>
        /// Clears the deck from both the collection body and the column, then returns to the
        /// collection screen with an icon back button.
        /// </summary>
        private void LeaveCurrentDeck()
        {
            _currentCollectionOverviewBody.ForgetDeck();
            _deckBuilderColumn.ClearDeck();
            _menuSkeleton.Header.ActivateIconBackButton();
            OpenCollection();
        }

        /// <summary>
        /// Returns from deck information to the collection body, resets the back action to
        /// BackFromDeckEdition and turns the view-info toggle off.
        /// </summary>
        private void BackFromDeckInformation()
        {
            SoundManager.Instance.PlaySound(GameSound.UIBackButton);
            SetBody(_currentCollectionOverviewBody);
            SetBackAction(BackFromDeckEdition);
            if (_deckBuilderColumn.Deck != null && _deckBuilderColumn.Deck.DeckType != DeckType.Basic)
            {
                _menuSkeleton.Header.ActivateLabelledBackButton(Strings.Get(StringID.DECKBUILDER_BTN_SAVE_EXIT));
            }

            _deckBuilderColumn.ViewDeckInfoButtonOn = false;
        }

        private void ShowDestroyCardButton()
        {
            ShowPressingHandOnButton(_cardZoomModule.DestroyCardButton);
        }

        /// <summary>
        /// Destroy button handler. An invalid destruction only shows the reason. With two or fewer
        /// copies, a confirmation is asked; with more, the card is destroyed at once.
        /// </summary>
        private void CraftDestroyCardButtonHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);
            var validity = _cardZoomModule.GetCardDestructionValidity();
            if (validity == ECraftValidity.Valid)
            {
                var quantity = Menu.ClientProfileSession.CardsCollection.GetCardQuantity(_cardZoomModule.SelectedCardId, _cardZoomModule.SelectedCardAlternateRarity);
                if (quantity <= 2)
                {
                    string confirmationMessage;
                    // Checks whether quantity minus one copies still cover the player's decks. For
                    // example, with 2 copies and a deck using both, 1 remaining is not enough, so
                    // the warning text is shown instead of the plain confirmation.
                    if (!Menu.ClientProfileSession.HasEnoughCardsForPlayerDecks(_cardZoomModule.SelectedCardId, _cardZoomModule.SelectedCardAlternateRarity, quantity - 1))
                    {
                        confirmationMessage = Strings.Get(StringID.DECKBUILDER_CRAFT_DECK_WILL_BE_INVALID);
                    }
                    else
                    {
                        confirmationMessage = Strings.Get(StringID.DECKBUILDER_CRAFT_DESTROY_CONFIRMATION);
                    }
                    AskForCraftConfirmation(confirmationMessage);
                }
                else
                {
                    DestroyCardForCurrency();
                }
            }
            else
            {
                _cardZoomModule.ShowCannotCraftMessage(validity);
            }
        }
    }
}
