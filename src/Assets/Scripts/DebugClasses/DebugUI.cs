/*
 * Draws a debug overlay for a card game session with Unity's immediate-mode GUI, and turns button
 * clicks into commands sent to the server. Start takes the client session from Menu, works out
 * which actor this client acts as, registers session event handlers and, unless DeactivateAtLaunch
 * is set, tells the server the client is ready. Each OnGUI call lays everything out in a fixed
 * 1024x768 space scaled to the real screen. It shows piles, hands, slots, stats and a nine-square
 * board, and adds action buttons only while no winner is recorded and the owner is the active
 * player. Display and Hide swap this overlay with the regular scene objects, keeping a list of
 * what they switched off so it can be restored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.NetworkClasses;
using UnityEngine;

// ReSharper disable once InconsistentNaming
namespace Assets.Scripts.DebugClasses
{
    /// <summary>
    /// Unity calls Start, OnEnable, OnDisable and OnGUI on the GameObject this sits on, and Display
    /// and Hide toggle that same object.
    /// </summary>
    public class DebugUI : MonoBehaviour
    {
        #region Board dimensions
        /// <summary>
        /// Virtual layout size; every Rect below is in this space and ComputeAjustableScreenMatrix
        /// scales it to the screen, e.g. a 2048x1536 screen doubles both axes.
        /// </summary>
        const float ScreenWidth = 1024;
        const float ScreenHeight = 768;

        /// <summary>
        /// Columns are placed in steps of TextZoneWidth + TextZoneGap = 135 from each edge, e.g.
        /// Player 1's hand column at 5 + 2*135 = 275 and Player 2's at 1024 - 3*135 = 619.
        /// </summary>
        const float TextZoneWidth = 130f;
        const float TextZoneHeight = 500f;
        const float HandTextZoneHeight = 120f;
        const float SlotTextZoneHeight = 40f;
        const float TextZoneGap = 5f;

        /// <summary>
        /// The board starts at x=100, y=590; nine 75-wide squares with 5 gaps span x=100 to 815.
        /// </summary>
        const float BoardLateralPosition = 100f;
        const float BoardVerticalposition = 590f;

        const float SquareSize = 75f;
        const float SquareGap = 5f;

        const float ButtonWidth = 130f;
        const float ButtonHeight = 50f;
        const float PayButtonWidth = 70f;

        /// <summary>
        /// Card buttons live between x=410 and x=614; Player 2's column starts at 614 - 130 = 484
        /// so its right edge meets the stop position.
        /// </summary>
        const float CardsZoneLateralStartPosition = 410f;
        const float CardsZoneLateralStopPosition = 614f;
        #endregion

        #region Specific instances
        GameSession _gameSession;
        #endregion

        #region Unity invoked objects
        public bool DeactivateAtLaunch;
        /// <summary>
        /// GameObject.Find only returns active objects, so objects switched off here can only be
        /// found again through this list.
        /// </summary>
        readonly List<GameObject> _deactivatedObjects = new List<GameObject>();
        #endregion

        #region Client side objects
        bool _initialized;
        GUIStyle _cardsCollectionDisplayStyle;
        GUIStyle _buttonStyle;
        DebugUIResources _resources;
        #endregion

        #region Network Infos
        /// <summary>
        /// Actor this UI sends commands as and checks turns for; it is replaced by the viewed
        /// session's Owner when the view is switched.
        /// </summary>
        ActorType _owner;
        #endregion

        #region Game data
        /// <summary>
        /// OnGUI treats ActorType.Unknown here as no result yet; OnGameEnded sets the real winner.
        /// </summary>
        ActorType _winner;
        /// <summary>
        /// One mulligan toggle per hand position, indexed by card rank in DisplayPlayCardButtons
        /// and read back for the first five cards when Mul is pressed.
        /// </summary>
        readonly bool[] _mulliganButtonPressed = new bool[5];
        #endregion

        #region Unity invoked methods
        void Start()
        {
            // Menu.ClientGameSession must already be set when this component starts.
            _gameSession = Menu.ClientGameSession;

            // Local games always act as Player1; remote games take the role from
            // NodeSessionManager, and a node that is neither player A nor B acts as Server.
            if (Menu.IsGameHandledLocally())
            {
                _owner = ActorType.Player1;
            }
            else if (Menu.IsGameHandledRemotely())
            {
                if (NodeSessionManager.Default.IsPlayerA)
                {
                    _owner = ActorType.Player1;
                }
                else if (NodeSessionManager.Default.IsPlayerB)
                {
                    _owner = ActorType.Player2;
                }
                else
                {
                    _owner = ActorType.Server;
                }
            }

            // Registration happens here because Unity calls OnEnable before Start, while
            // _gameSession is still null, so that first OnEnable returns early.
            _gameSession.RegisterCharacterMovedHandler(OnCharacterMoved);
            _gameSession.RegisterGameEndedHandler(OnGameEnded);
            _gameSession.RegisterCardPlayedHandler(OnCardPlayed);
            _gameSession.RegisterCardCrushedHandler(OnCardCrushed);
            _gameSession.RegisterCardDestroyedHandler(OnCardDestroyed);
            _gameSession.RegisterAttackStartedHandler(OnAttackStarted);
            _gameSession.RegisterAttackEndedHandler(OnAttackEnded);
            _gameSession.RegisterPlayerDisconnectedHandler(OnPlayerDisconnected);
            _gameSession.RegisterPlayerReconnectedHandler(OnPlayerReconnected);
            _gameSession.RegisterStatusChangedHandler(OnStatusChanged);

            // Switching the object off runs OnDisable, which unregisters these handlers; Display
            // later reactivates it and OnEnable registers them again. The ready notification is
            // sent only on the other branch.
            if (DeactivateAtLaunch)
            {
                gameObject.SetActive(false);
            }
            else
            {
                Menu.OnGameMapLoaded();
                // Goes through the session's own NetworkGateway, whereas the button commands below
                // use NetworkGatewayManager.Default.
                NotifyClientIsReadyCommand notifyClientIsReadyCommand = new NotifyClientIsReadyCommand
                {
                    Sender = _owner,
                    Receiver = ActorType.Server
                };
                _gameSession.NetworkGateway.Send(notifyClientIsReadyCommand);
            }
        }

        void OnEnable()
        {
            // The first enable comes before Start has assigned the session.
            if (_gameSession == null)
            {
                return;
            }

            _gameSession.RegisterCharacterMovedHandler(OnCharacterMoved);
            _gameSession.RegisterGameEndedHandler(OnGameEnded);
            _gameSession.RegisterCardPlayedHandler(OnCardPlayed);
            _gameSession.RegisterCardCrushedHandler(OnCardCrushed);
            _gameSession.RegisterCardDestroyedHandler(OnCardDestroyed);
            _gameSession.RegisterAttackStartedHandler(OnAttackStarted);
            _gameSession.RegisterAttackEndedHandler(OnAttackEnded);
            _gameSession.RegisterPlayerDisconnectedHandler(OnPlayerDisconnected);
            _gameSession.RegisterPlayerReconnectedHandler(OnPlayerReconnected);
            _gameSession.RegisterStatusChangedHandler(OnStatusChanged);
        }

        /// <summary>
        /// Undoes the registrations made in Start or OnEnable for the session currently held in
        /// _gameSession.
        /// </summary>
        void OnDisable()
        {
            _gameSession.UnregisterCharacterMovedHandler(OnCharacterMoved);
            _gameSession.UnregisterGameEndedHandler(OnGameEnded);
            _gameSession.UnregisterCardPlayedHandler(OnCardPlayed);
            _gameSession.UnregisterCardCrushedHandler(OnCardCrushed);
            _gameSession.UnregisterCardDestroyedHandler(OnCardDestroyed);
            _gameSession.UnregisterAttackStartedHandler(OnAttackStarted);
            _gameSession.UnregisterAttackEndedHandler(OnAttackEnded);
            _gameSession.UnregisterPlayerDisconnectedHandler(OnPlayerDisconnected);
            _gameSession.UnregisterPlayerReconnectedHandler(OnPlayerReconnected);
            _gameSession.UnregisterStatusChangedHandler(OnStatusChanged);
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Activates the overlay first, then switches off the regular UI objects; Hide runs the
        /// same steps in reverse order.
        /// </summary>
        public void Display()
        {
            gameObject.SetActive(true);

            ChangeClassicUiActivity(false);
        }

        public void Hide()
        {
            ChangeClassicUiActivity(true);

            gameObject.SetActive(false);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// The four regular-UI root objects, found by name in the scene.
        /// </summary>
        void ChangeClassicUiActivity(bool activity)
        {
            ChangeGameObjectActivity("HUD", activity);
            ChangeGameObjectActivity("Arena", activity);
            ChangeGameObjectActivity("Cards", activity);
            ChangeGameObjectActivity("UIManager", activity);
        }

        /// <summary>
        /// Deactivating finds the object in the scene and records it; reactivating looks only in
        /// the record and removes the entry. A missing name is silently skipped, and a second
        /// deactivation of the same name finds nothing because the object is already inactive, so
        /// the list gets no duplicate.
        /// </summary>
        void ChangeGameObjectActivity(string gameObjectName, bool activity)
        {
            GameObject gameObject = null;

            if (!activity)
            {
                gameObject = GameObject.Find(gameObjectName);
            }
            else
            {
                gameObject = _deactivatedObjects.FirstOrDefault(deactivatedObject => deactivatedObject.name == gameObjectName);
            }

            if (gameObject == null)
            {
                return;
            }

            gameObject.SetActive(activity);

            if (!activity)
            {
                _deactivatedObjects.Add(gameObject);
            }
            else
            {
                _deactivatedObjects.Remove(gameObject);
            }
        }
        #endregion

        #region Event handling
        void OnGameEnded(object sender, GameEndedArgs e)
        {
            // The result is given from GameResultInfos.Player's side: Win makes that player the
            // winner; any other result takes GetOtherPlayer(), e.g. Player1 with a non-Win result
            // yields Player1.GetOtherPlayer().
            _winner = (e.GameResultInfos.Result == GameResult.Win ? e.GameResultInfos.Player : e.GameResultInfos.Player.GetOtherPlayer());
        }

        void OnCardDrawn(object sender, CardDrawnArgs e)
        {
            Debug.Log("Card drawn : " + e.Card.SessionId);
        }
        #endregion

        #region GUI implementation
        /// <summary>
        /// IMGUI can call this several times per frame, once per GUI event, so everything below is
        /// rebuilt on each call and button clicks are detected during these calls.
        /// </summary>
        void OnGUI()
        {
            // GUI.skin is only usable inside OnGUI, so styles are built lazily on the first call
            // instead of in Start.
            if (!_initialized)
            {
                OnFirstFrame();
            }

            // Reset on every call so the Rects below stay in the 1024x768 virtual space even after
            // a resolution change.
            ComputeAjustableScreenMatrix();

            if (_gameSession != null)
            {
                // Game state text under the left deck column, at y=500.
                GUI.Label(new Rect(0, TextZoneHeight, BoardLateralPosition, BoardLateralPosition), _gameSession.CurrentGameState.ToString());

                DisplayDecks();
                DisplayWoundPiles();
                DisplayHands();
                DisplaySlots();
                DisplayTrashPiles();

                DisplayCharactersStats();

                DisplayBoard();
                DisplayRabbids();
                DisplayActiveRabbidArrow();

                // Once a winner is known the result screen replaces the action buttons; those
                // buttons appear only on the owner's turn and not when the overlay was opened from
                // the regular UI.
                if (_winner != ActorType.Unknown)
                {
                    DisplayGameResults();
                }
                else if (_gameSession.IsActivePlayer(_owner) && !DeactivateAtLaunch)
                {
                    DisplayPlayCardButtons();
                    DisplayEndTurnButton();
                    DisplayReachablePositionsForActiveRabbid();
                    DisplayReachabletargetsForActiveRabbid();
                    DisplayFuryButton();
                    DisplayPayableAbilities();
                }
            }

            // These two buttons are drawn even without a session.
            DisplayViewSessionButton();
            DisplayClassicUiButton();
        }

        void OnFirstFrame()
        {
            // Upper-left alignment keeps multi-line card lists reading from the top of their box.
            _cardsCollectionDisplayStyle = new GUIStyle(GUI.skin.box)
            {
                alignment = TextAnchor.UpperLeft
            };

            _buttonStyle = new GUIStyle(GUI.skin.button);

            // Looked up once; the board, rabbid and arrow drawing read their textures from it.
            _resources = FindObjectOfType<DebugUIResources>();

            _initialized = true;
        }

        static void ComputeAjustableScreenMatrix()
        {
            // Non-uniform scale, e.g. a 1920x1080 screen gives x scale 1920/1024 = 1.875 and y
            // scale 1080/768 = 1.40625.
            GUI.matrix = Matrix4x4.TRS(
                    Vector3.zero,
                    Quaternion.identity,
                    new Vector3(Screen.width / ScreenWidth, Screen.height / ScreenHeight, 1));
        }

        void DisplayDecks()
        {
            // Outermost columns: x=5 for Player 1 and 1024 - 135 = 889 for Player 2, each 495
            // tall.
            DisplayCardsCollection(
                "Player 1 Deck :",
                _gameSession.GetDrawPile(ActorType.Player1),
                new Rect(5, 5, TextZoneWidth, TextZoneHeight - TextZoneGap));

            DisplayCardsCollection(
                "Player 2 Deck :",
                _gameSession.GetDrawPile(ActorType.Player2),
                new Rect(
                    ScreenWidth - (TextZoneWidth + TextZoneGap),
                    5,
                    TextZoneWidth,
                    TextZoneHeight - TextZoneGap));
        }

        void DisplayWoundPiles()
        {
            // Second columns: x = 5 + 130 + 5 = 140 and 1024 - 270 = 754, height 500 - 120 - 10 =
            // 370, leaving room for the trash piles at y=380.
            DisplayCardsCollection(
                "Player 1 Wound :",
                _gameSession.GetWoundPile(ActorType.Player1),
                new Rect(
                    TextZoneGap + TextZoneWidth + TextZoneGap,
                    5,
                    TextZoneWidth,
                    TextZoneHeight - HandTextZoneHeight - 2 * TextZoneGap));

            DisplayCardsCollection(
                "Player 2 Wound :",
                _gameSession.GetWoundPile(ActorType.Player2),
                new Rect(
                    ScreenWidth - 2 * (TextZoneWidth + TextZoneGap),
                    5,
                    TextZoneWidth,
                    TextZoneHeight - HandTextZoneHeight - 2 * TextZoneGap));
        }

        void DisplayHands()
        {
            // Third columns, x=275 and x=619, 120 tall; the slot and stats boxes are stacked below
            // them in the same columns.
            DisplayCardsCollection(
                "Player 1 Hand :",
                _gameSession.GetHand(ActorType.Player1),
                new Rect(
                    TextZoneGap + 2 * (TextZoneWidth + TextZoneGap),
                    5,
                    TextZoneWidth,
                    HandTextZoneHeight));

            DisplayCardsCollection(
                "Player 2 Hand :",
                _gameSession.GetHand(ActorType.Player2),
                new Rect(
                    ScreenWidth - 3 * (TextZoneWidth + TextZoneGap),
                    5,
                    TextZoneWidth,
                    HandTextZoneHeight));
        }

        void DisplaySlots()
        {
            DisplayPlayerSlots(ActorType.Player1);
            DisplayPlayerSlots(ActorType.Player2);
        }

        void DisplayPlayerSlots(ActorType playerType)
        {
            // Indexed by (int)slot.Type, so the SlotType values must map to 0, 1, 2 in the order
            // Weapon, Stance, Item.
            string[] slotsTypeLabels = { "Weapon", "Stance", "Item" };

            // Rows start at 5 + 120 + 5 = 130 and advance by 45, giving 130, 175 and 220, the same
            // heights DisplayPayableAbilities uses for Weapon, Stance and Item buttons.
            float verticalPosition = TextZoneGap + HandTextZoneHeight + TextZoneGap;

            float lateralPosition = playerType == ActorType.Player1
                ? TextZoneGap + 2 * (TextZoneWidth + TextZoneGap)
                : ScreenWidth - 3 * (TextZoneWidth + TextZoneGap);

            IEnumerable<Slot> slots = _gameSession.GetSlots(playerType);

            char playerNumber = playerType == ActorType.Player1 ? '1' : '2';

            foreach (Slot slot in slots)
            {
                // An empty slot shows only this header line.
                string currentCard =
                    "Player "
                    + playerNumber
                    + ' '
                    + slotsTypeLabels[(int)slot.Type]
                    + " :\n";

                Card card = slot.Card;

                if (card != null)
                {
                    // Markers around the name: parentheses for a face-down card, '~' if any rule
                    // has fired, "(*)" for a remaining burn effect, e.g. "(~(*)Name)".
                    bool hasBeenUsed = card.Rules.Any(rule => rule.HasBeenTriggeredAtLeastOnce);

                    int power = 0;

                    if (card.FaceDown)
                    {
                        currentCard += '(';
                    }

                    if (hasBeenUsed)
                    {
                        currentCard += '~';
                    }

                    if (card.HasARemainingBurnEffect())
                    {
                        currentCard += "(*)";
                    }

                    if (power > 0)
                    {
                        currentCard += "[Sp+" + power + ']';
                    }

                    currentCard += card.CardInfo.Name;

                    if (card.FaceDown)
                    {
                        currentCard += ')';
                    }
                }

                var position = new Rect(lateralPosition, verticalPosition, TextZoneWidth, SlotTextZoneHeight);

                GUI.Label(position, currentCard, _cardsCollectionDisplayStyle);

                verticalPosition += SlotTextZoneHeight + TextZoneGap;
            }
        }

        void DisplayTrashPiles()
        {
            // Trash boxes sit in the second columns at y=380, just under the wound boxes that end
            // at 5 + 370 = 375.
            DisplayCardsCollection(
                "Player 1 Trash :",
                _gameSession.GetTrashPile(ActorType.Player1),
                new Rect(
                    TextZoneGap + TextZoneWidth + TextZoneGap,
                    380,
                    TextZoneWidth,
                    HandTextZoneHeight));

            DisplayCardsCollection(
                "Player 2 Trash :",
                _gameSession.GetTrashPile(ActorType.Player2),
                new Rect(
                    ScreenWidth - 2 * (TextZoneWidth + TextZoneGap),
                    380,
                    TextZoneWidth,
                    HandTextZoneHeight));
        }

        void DisplayCardsCollection(string title, IEnumerable<Card> cards, Rect position)
        {
            // The lambda increments rank for each card, so lines read "[1] Name[DatabaseId]", "[2]
            // ..."; an empty collection shows only the title.
            int rank = 1;
            string displayedText = title + "\n\n";

            displayedText = cards.Aggregate(
                displayedText,
                (current, card) => current + '[' + rank++ + "] " + card.CardInfo.Name + '[' + card.DatabaseId + "]\n");

            GUI.Label(position, displayedText, _cardsCollectionDisplayStyle);
        }

        void DisplayCharactersStats()
        {
            string currentCharacterStat = FormatCharacterStatsText(ActorType.Player1);

            // Boxes span y=310 to 500, below the three slot rows that end at 220 + 40 = 260.
            GUI.Label(
                new Rect(
                    TextZoneGap + 2 * (TextZoneWidth + TextZoneGap),
                    310,
                    TextZoneWidth,
                    TextZoneHeight - 310),
                currentCharacterStat,
                _cardsCollectionDisplayStyle);

            currentCharacterStat = FormatCharacterStatsText(ActorType.Player2);

            GUI.Label(
                new Rect(
                    ScreenWidth - 3 * (TextZoneWidth + TextZoneGap),
                    310,
                    TextZoneWidth,
                    TextZoneHeight - 310),
                currentCharacterStat,
                _cardsCollectionDisplayStyle);
        }

        string FormatCharacterStatsText(ActorType player)
        {
            string currentCharacterStat = "Player ";
            // Any actor other than Player1 is labelled 2.
            currentCharacterStat += player == ActorType.Player1 ? '1' : '2';
            currentCharacterStat += " Stats :\n\n";
            currentCharacterStat += "Life : " + _gameSession.GetCharacterLife(player) + '\n';
            currentCharacterStat += "Moves : " + _gameSession.GetCharacterRemainingMoves(player) + '\n';
            currentCharacterStat += "Energy : " + _gameSession.GetCharacterCurrentEnergy(player) + '/' + _gameSession.GetCharacterEnergySlots(player) + '\n';
            currentCharacterStat += "Move Actions : " + _gameSession.GetCharacterRemainingMoves(player) + '\n';
            currentCharacterStat += "Status : " + _gameSession.GetCharacterCurrentStatus(player) + '\n';

            return currentCharacterStat;
        }

        void DisplayPlayCardButtons()
        {
            // The hand and mulligan state come from the active player, while the activable-card
            // check below uses _owner.
            ActorType currentlyPlayingPlayer = _gameSession.ActivePlayer;

            bool isPlayer1 = currentlyPlayingPlayer == ActorType.Player1;
            bool hasAlreadyPerformedMulligan = _gameSession.HasAlreadyPerformedMulligan(currentlyPlayingPlayer);

            float lateralPosition = (isPlayer1 ? CardsZoneLateralStartPosition : CardsZoneLateralStopPosition - ButtonWidth);

            // If the owner has activable cards, the column shifts 75 toward the centre to make
            // room for pay buttons: Player 1 goes from 410 to 485, Player 2 from 484 to 409.
            if (_gameSession.GetCurrentlyActivableCards(_owner).Any())
            {
                if (isPlayer1)
                {
                    lateralPosition += SquareSize;
                }
                else
                {
                    lateralPosition -= SquareSize;
                }
            }

            float verticalPosition = 5;

            List<Card> hand = _gameSession.GetHand(currentlyPlayingPlayer).ToList();
            List<Card> reachableCards = _gameSession.GetPlayableCards(currentlyPlayingPlayer).ToList();

            int cardRank = 0;

            foreach (Card card in hand)
            {
                Rect position = new Rect(lateralPosition, verticalPosition, ButtonWidth, ButtonHeight);

                // Cards not in the playable list are drawn disabled. A click sends the play
                // command and stops drawing the rest of the hand for this GUI event.
                GUI.enabled = reachableCards.Contains(card);
                if (GUI.Button(position, card.CardInfo.Name, _buttonStyle))
                {
                    GeneratePlayCardCommand(card);
                    break;
                }

                // Re-enabled so the mulligan toggles stay clickable for every card.
                GUI.enabled = true;

                if (!hasAlreadyPerformedMulligan)
                {
                    // A 20-wide toggle right of each card button; "X" marks the card as selected
                    // for the mulligan.
                    position = new Rect(lateralPosition + ButtonWidth + SquareGap, verticalPosition, 20, ButtonHeight);
                    string label = _mulliganButtonPressed[cardRank] ? "X" : "O";

                    if (GUI.Button(position, label, _buttonStyle))
                    {
                        _mulliganButtonPressed[cardRank] = !_mulliganButtonPressed[cardRank];
                    }
                }

                verticalPosition += ButtonHeight + SquareGap;
                ++cardRank;
            }
            if (!hasAlreadyPerformedMulligan)
            {
                // Sent cards are identified by SessionId, taken from the hand positions whose
                // toggles are set.
                Rect position = new Rect(lateralPosition + ButtonWidth + SquareGap, 285, ButtonHeight, ButtonHeight);

                if (GUI.Button(position, "Mul", _buttonStyle))
                {
                    List<int> cardsToRerollId = new List<int>();

                    for (int i = 0; i < 5; ++i)
                    {
                        if (_mulliganButtonPressed[i])
                        {
                            cardsToRerollId.Add(hand[i].SessionId);
                        }
                    }

                    var mulliganCommand = new MulliganCommand
                    {
                        Receiver = ActorType.Server,
                        Sender = _owner,
                        TargetPlayerType = PlayerType.Player,
                        RerolledCardsId = cardsToRerollId
                    };

                    // Goes through NetworkGatewayManager.Default rather than the session's
                    // NetworkGateway.
                    NetworkGatewayManager.Default.Send(mulliganCommand);
                }
            }
        }

        void GeneratePlayCardCommand(Card card)
        {
            // The server identifies the card by its SessionId, not its DatabaseId.
            var playCardCommand = new PlayCardCommand
            {
                Sender = _owner,
                Receiver = ActorType.Server,
                TargetPlayerType = PlayerType.Player,
                CardId = card.SessionId
            };

            NetworkGatewayManager.Default.Send(playCardCommand);
        }

        void DisplayEndTurnButton()
        {
            // At x=889, y=505, just below Player 2's deck column.
            Rect position = new Rect(ScreenWidth - (TextZoneWidth + TextZoneGap), 505, ButtonWidth, ButtonHeight);

            if (GUI.Button(position, "End Turn", _buttonStyle))
            {
                var endTurnCommand = new EndTurnCommand
                {
                    Sender = _owner,
                    Receiver = ActorType.Server
                };

                NetworkGatewayManager.Default.Send(endTurnCommand);
            }
        }

        void DisplayPlayIaButton()
        {
            Rect position = new Rect(ScreenWidth - (TextZoneWidth + TextZoneGap), 560, ButtonWidth, ButtonHeight);

            if (GUI.Button(position, "Play IA", _buttonStyle))
            {
                Menu.ActivateAi();
            }
        }

        void DisplayViewSessionButton()
        {
            // Bottom-right corner, at x=889, y=713.
            Rect position = new Rect(ScreenWidth - (ButtonWidth + SquareGap), ScreenHeight - (ButtonHeight + SquareGap), ButtonWidth, ButtonHeight);

            string buttonLabel;
            GameSession targetedGameSession;

            // Cycles the viewed session: Client goes to Bot in a local solo game, otherwise to the
            // emulated server or back to Client when that is null; Bot goes to the emulated
            // server; anything else returns to Client.
            if (_gameSession == Menu.ClientGameSession)
            {
                buttonLabel = "Curr : Client";

                if (Menu.IsSoloGameInLocal())
                {
                    targetedGameSession = Menu.BotGameSession;
                }
                else
                {
                    targetedGameSession = Menu.EmulatedServerSession ?? Menu.ClientGameSession;
                }
            }
            else if (_gameSession == Menu.BotGameSession)
            {
                buttonLabel = "Curr : IA";
                targetedGameSession = Menu.EmulatedServerSession;
            }
            else
            {
                buttonLabel = "Curr : Server";
                targetedGameSession = Menu.ClientGameSession;
            }

            if (GUI.Button(position, buttonLabel, _buttonStyle))
            {
                _gameSession = targetedGameSession;
                // Commands sent after a switch use the viewed session's Owner as sender.
                _owner = _gameSession.Owner;
            }
        }

        void DisplayClassicUiButton()
        {
            // Only shown when the overlay started switched off and so was opened through Display;
            // it sits one button above the session switch, at y=658.
            if (DeactivateAtLaunch)
            {
                Rect position = new Rect(ScreenWidth - (ButtonWidth + SquareGap), ScreenHeight - 2 * (ButtonHeight + SquareGap), ButtonWidth, ButtonHeight);

                if (GUI.Button(position, "Close DebugUI", _buttonStyle))
                {
                    Hide();
                }
            }
        }

        void DisplayBoard()
        {
            float lateralPosition = BoardLateralPosition;

            // Square i is drawn at x = 100 + i*80.
            for (int squareIndex = 0; squareIndex < 9; ++squareIndex)
            {
                GUI.DrawTexture(
                    new Rect(lateralPosition, BoardVerticalposition, SquareSize, SquareSize),
                    _resources.SquareTexture);

                lateralPosition += SquareSize + SquareGap;
            }
        }

        void DisplayRabbids()
        {
            int player1Position = _gameSession.GetCharacterPosition(ActorType.Player1);
            int player2Position = _gameSession.GetCharacterPosition(ActorType.Player2);

            Direction player1Orientation = _gameSession.GetCharacterOrientation(ActorType.Player1);
            Direction player2Orientation = _gameSession.GetCharacterOrientation(ActorType.Player2);

            DisplayRabbid(player1Position, player1Orientation, _resources.PlayerRabbid);
            DisplayRabbid(player2Position, player2Orientation, _resources.OpponentRabbid);
        }

        void DisplayRabbid(int squareIndex, Direction orientation, Texture rabbidTexture)
        {
            // The 50-wide sprite is centred in its 75 square with a 12.5 offset, e.g. square 3
            // gives x = 100 + 12.5 + 3*80 = 352.5.
            float positionX = BoardLateralPosition + (SquareSize - ButtonHeight) / 2 + squareIndex * (SquareSize + SquareGap);

            // Facing left, the Rect starts at the right edge with negative width, which draws the
            // texture mirrored horizontally.
            Rect position = orientation == Direction.Right
                ? new Rect(positionX, BoardVerticalposition + (SquareSize - ButtonHeight) / 2, ButtonHeight, ButtonHeight)
                : new Rect(positionX + ButtonHeight, BoardVerticalposition + (SquareSize - ButtonHeight) / 2, -ButtonHeight, ButtonHeight);

            GUI.DrawTexture(position, rabbidTexture);
        }

        void DisplayActiveRabbidArrow()
        {
            if (_gameSession.IsActivePlayer(_owner))
            {
                int rabbidSquarePos = _gameSession.GetCharacterPosition(_owner);
                float positionX = BoardLateralPosition + rabbidSquarePos * (SquareSize + SquareGap);
                // Negative height draws the texture flipped vertically, covering the 75 units
                // above the owner's square.
                GUI.DrawTexture(new Rect(positionX, BoardVerticalposition - 5, SquareSize, -SquareSize), _resources.ActiveRabbid);
            }
        }

        void DisplayReachablePositionsForActiveRabbid()
        {
            // No Go buttons once the active player has no moves left.
            if (_gameSession.GetCharacterRemainingMoves(_gameSession.ActivePlayer) <= 0)
            {
                return;
            }

            IEnumerable<int> reachablePositions = _gameSession.GetReachablePositionsWithMoveAction(_gameSession.ActivePlayer);

            foreach (int position in reachablePositions)
            {
                // One Go button per reachable square, drawn 80 below the board top at y=670 in
                // that square's column.
                float horizontalPosition = BoardLateralPosition + position * (SquareSize + SquareGap);

                const float DisplayedHeigth = 80f;

                if (GUI.Button(
                    new Rect(horizontalPosition, BoardVerticalposition + DisplayedHeigth, SquareSize, SquareSize),
                    "Go"))
                {
                    var moveActionCommand = new MoveActionCommand
                    {
                        TargetPlayerType = PlayerType.Player,
                        Position = position,
                        Sender = _owner,
                        Receiver = ActorType.Server
                    };

                    NetworkGatewayManager.Default.Send(moveActionCommand);
                }
            }
        }

        void DisplayReachabletargetsForActiveRabbid()
        {
        }

        void DisplayFuryButton()
        {
            GUI.enabled = _gameSession.IsFuryUnleashable(_owner);

            // Centred in the card zone: (410 + 614 - 130) / 2 = 447, at y=385.
            if (GUI.Button(new Rect((CardsZoneLateralStartPosition + CardsZoneLateralStopPosition - ButtonWidth) / 2, 385, ButtonWidth, ButtonHeight), "Fury"))
            {
                var launchFuryCommand = new LaunchFuryCommand
                {
                    TargetPlayerType = PlayerType.Player,
                    Sender = _owner,
                    Receiver = ActorType.Server
                };

                NetworkGatewayManager.Default.Send(launchFuryCommand);
            }

            GUI.enabled = true;
        }

        void DisplayPayableAbilities()
        {
            // Player 2's buttons start at 544 = 614 - 70, so their right edge meets the card zone
            // stop.
            float lateralPosition = (_owner == ActorType.Player1 ? CardsZoneLateralStartPosition : 544f);

            IEnumerable<Slot> slots = _gameSession.GetSlots(_owner);

            List<Card> ActivableCards = _gameSession.GetCurrentlyActivableCards(_owner).ToList();

            foreach (Slot slot in slots)
            {
                Card card = slot.Card;

                if (card != null)
                {
                    int activationCost = card.GetActivationCost();

                    // A cost of -1 means the card has no payable ability and gets no button.
                    if (activationCost != -1)
                    {
                        float verticalPosition = 0f;

                        // Heights match the slot rows drawn by DisplayPlayerSlots, so each Pay
                        // button lines up with its slot.
                        switch (slot.Type)
                        {
                            case SlotType.Weapon:
                                verticalPosition = 130;
                                break;
                            case SlotType.Stance:
                                verticalPosition = 175f;
                                break;
                            case SlotType.Item:
                                verticalPosition = 220f;
                                break;
                        }

                        // The button is clickable only if the session lists the card as activable
                        // right now.
                        GUI.enabled = ActivableCards.Contains(card);

                        string label = (activationCost != -1 ? "Pay " + activationCost : "Pow!");

                        if (GUI.Button(new Rect(lateralPosition, verticalPosition, PayButtonWidth, SlotTextZoneHeight), label))
                        {
                            if (activationCost != -1)
                            {
                                var payAbilityCommand = new PayAbilityCostCommand
                                {
                                    TargetPlayerType = PlayerType.Player,
                                    Sender = _owner,
                                    Receiver = ActorType.Server,
                                    CardId = card.SessionId
                                };

                                NetworkGatewayManager.Default.Send(payAbilityCommand);
                            }
                        }
                        GUI.enabled = true;
                    }
                }
            }
        }

        void DisplayGameResults()
        {
            string matchResult;

            // The style is rebuilt on every call, with large red centred text.
            GUIStyle style = new GUIStyle(GUI.skin.box);
            style.alignment = TextAnchor.MiddleCenter;
            style.fontSize = 50;
            style.normal.textColor = Color.red;

            // A local solo game names the winning player; other games report the result relative
            // to _owner.
            if (Menu.IsSoloGameInLocal())
            {
                matchResult = "Winner : ";
                if (_winner == ActorType.Player1)
                {
                    matchResult += "Player 1";
                }
                else
                {
                    matchResult += "Player 2";
                }
            }
            else
            {

                matchResult = _winner == _owner ? "You win !" : "You lose !";
            }

            // Covers the whole virtual screen with a 15-unit margin.
            GUI.Box(new Rect(15f, 15f, ScreenWidth - 30f, ScreenHeight - 30f), matchResult, style);
        }
        #endregion

        #region Session Handling methods
        static void OnCharacterMoved(object sender, GameplayEventArgs eventArguments)
        {
        }

        static void OnCardPlayed(object sender, CardPlayedArgs e)
        {
        }

        static void OnCardCrushed(object sender, CardCrushedArgs e)
        {
        }

        void OnCardDestroyed(object sender, CardDestroyedArgs e)
        {
        }

        static void OnAttackStarted(object sender, AttackStartedArgs e)
        {
        }

        static void OnAttackEnded(object sender, AttackEndedArgs e)
        {
        }

        static void OnPlayerDisconnected(object sender, PlayerNetworkActivityChangedArgs e)
        {
        }

        static void OnPlayerReconnected(object sender, PlayerNetworkActivityChangedArgs e)
        {
        }

        void OnStatusChanged(object sender, StatusChangedArgs e)
        {
        }
		#endregion
	}
}
