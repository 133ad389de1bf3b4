using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.DataHolders;
using Assets.Scripts.DebugClasses;
using Assets.Scripts.Mono.Common;
using Assets.Scripts.Mono.Session;
using Assets.Scripts.NetworkClasses;
using Boot;
using UnityEngine;
using Xunit;

namespace Tests
{
    // A local match as the menus start it and the in-match UI drives it: the player's commands go through
    // NetworkGatewayManager.Default, as UIManager, FuryModule and MenuUIManager send them.
    public class LocalMatch
    {
        private readonly List<GameCommand> _received = new List<GameCommand>();
        private GameEndedArgs _ended;
        private List<GameCommand> _recorded;
        // the player's turn as PlayNext plays it
        private int _turn = -1;
        private int _actions;
        private bool _replaced;
        private bool _struck;

        public GameSession Client
        {
            get { return Menu.ClientGameSession; }
        }

        public GameSession Server
        {
            get { return Menu.EmulatedServerSession; }
        }

        public List<GameCommand> Received
        {
            get { return _received; }
        }

        public GameEndedArgs Ended
        {
            get { return _ended; }
        }

        // The commands of a recorded match (RecordSoloMatch), in the order the server received them.
        public List<GameCommand> Recorded
        {
            get { return _recorded; }
        }

        // The boot flow, then the login form's command against the backend stand-in.
        public static void BootAndLogIn()
        {
            GameTest.RunBootFlow();
            string mail = "match" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@test.local";
            GameTest.Backend.AddAccount(mail, "pw");
            NodeProfileEventArgs result = null;
            Menu.ClientProfileSession.RequestProfileCommand(new LoginProfileCommand { MailAddress = mail, Password = "pw" }, delegate(object sender, NodeProfileEventArgs e) { result = e; });
            Assert.True(GameTest.StepUntil(delegate { return result != null; }), "no login answer");
            Assert.True(result.success, "login: " + result.errorCode + " " + result.errorMessage);
        }

        // Practice against the bot with debugSoloInLocal, as MenuUIManager does it: the chosen decks, then
        // PrepareGameLaunch (sessions, both SelectDeckCommands, the bot's class); the match scene is not loaded yet.
        public static LocalMatch PrepareSolo()
        {
            return PrepareSolo(null);
        }

        // onGateway: called as soon as Menu has created the gateway, before the first command.
        public static LocalMatch PrepareSolo(Action<NetworkGateway> onGateway)
        {
            Menu.SetExecMode(ExecMode.Solo);
            Menu.SetGameMode(GameMode.BasicPractice);
            List<DeckHolder> decks = Menu.ClientProfileSession.DecksCollection.Where(d => GameTools.IsPlayableCharacterClassType(d.Class)).ToList();
            DeckHolder playerDeck = decks[0];
            DeckManager.Default.SetSelectedDeck(playerDeck);
            CharacterClassType opponentClass = decks.First(d => d.Class != playerDeck.Class).Class;
            DeckManager.Default.SetSelectedAiDeck(opponentClass);

            Menu.InitializeGameBasedOnExecMode();
            if (onGateway != null)
            {
                onGateway(NetworkGatewayManager.Default);
            }
            NetworkGatewayManager.Default.Send(new SelectDeckCommand { Sender = Menu.DetermineHostedPlayer(), Receiver = ActorType.Server, DeckId = DeckManager.Default.LocalPlayerDeck.Id });
            Menu.SetBotCharacterClass(opponentClass);
            NetworkGatewayManager.Default.Send(new SelectDeckCommand { Sender = Menu.GetAiPlayer(), Receiver = ActorType.Server, DeckId = DeckManager.Default.AiDeck.Id });
            return new LocalMatch();
        }

        // Starts listening to the session and the gateway (call once the sessions exist).
        public void Listen()
        {
            Client.GameEnded += delegate(object sender, GameEndedArgs e) { _ended = e; };
            NetworkGatewayManager.Default.OnRecieveInfos += delegate(GameCommand command) { _received.Add(command); };
        }

        // The fury picker sends SelectFury, then the match scene: UIManager.Start calls Menu.OnGameMapLoaded and, once
        // its assets are loaded and at each turn start, tells the server it is ready.
        public void EnterMatchScene()
        {
            Listen();
            int fury = Globals.CharacterClassesDatabase.GetCharacterClass(DeckManager.Default.LocalPlayerDeck.Class).GetFuryCardIndex(0);
            Send(new SelectFuryCommand { Sender = Menu.DetermineHostedPlayer(), Receiver = ActorType.Server, FuryCardIndex = fury });
            MatchScene.Build();
            WaitForTheMulligan();
        }

        public void WaitForTheMulligan()
        {
            Assert.True(GameTest.StepUntil(delegate { return Client.IsWaitingForMulliganCommands() && Hud != null && UnityEngine.Object.FindObjectOfType<SessionCards>().GraphicMulligan.GraphicCards.Count(c => c.GetComponent<TouchScript.Gestures.TapGesture>().enabled) == 5; }), "the mulligan was not shown");
        }

        public SessionHUD Hud
        {
            get { return UnityEngine.Object.FindObjectOfType<SessionHUD>(); }
        }

        // A practice match launched from the main menu as a guest does (Play, Practice, the class's Fight, the bot's
        // Fight, the versus panel's fury), to the mulligan shown by the match scene; the player's and the bot's classes tapped
        // on the class column when given (else the ones it shows); with cheats, four fingers on the menu's settings screen turn them on first.
        public static LocalMatch FromTheMenu(bool cheats, CharacterClassType bot = CharacterClassType.None, CharacterClassType player = CharacterClassType.None)
        {
            return Practice(GuestAtTheMainMenu(cheats), bot, player, null);
        }

        // A new guest at the main menu; with cheats, four fingers on the menu's settings screen turn them on.
        public static Assets.Scripts.Mono.Menus.MenuUIManager GuestAtTheMainMenu(bool cheats)
        {
            GameTest.RunBootFlow();
            Assets.Scripts.Mono.Menus.MenuUIManager menu = MenuScene.Build();
            MenuScene.LogInAsGuest(menu);
            if (cheats)
            {
                ((Assets.Scripts.Mono.Menus.LeftColumns.MainMenuColumn)MatchScene.GetField(menu, "_mainMenuColumn")).SettingsButtonClickedEvent.Invoke();
                Input.SetTouches(new Touch(), new Touch(), new Touch(), new Touch { phase = TouchPhase.Began });
                BootScene.StepFrame();
                Input.SetTouches();
                ((Assets.Scripts.Mono.Menus.MenuSkeleton)MatchScene.GetField(menu, "_menuSkeleton")).Header.BackButtonClickedEvent.Invoke();
            }
            return menu;
        }

        // The practice match from the main menu, the player's deck chosen on the class column when a choice is given.
        public static LocalMatch Practice(Assets.Scripts.Mono.Menus.MenuUIManager menu, CharacterClassType bot, CharacterClassType player, Action<Assets.Scripts.Mono.Menus.LeftColumns.ClassSelectorColumn> chooseDeck)
        {
            ((Assets.Scripts.Mono.Menus.LeftColumns.MainMenuColumn)MatchScene.GetField(menu, "_mainMenuColumn")).PlayButtonClickedEvent.Invoke();
            ((Assets.Scripts.Mono.Menus.LeftColumns.PlayModeSelectorColumn)MatchScene.GetField(menu, "_playModeSelectorColumn")).ArcadeButtonClickedEvent.Invoke();
            TapClass(menu, player);
            if (chooseDeck != null)
            {
                chooseDeck((Assets.Scripts.Mono.Menus.LeftColumns.ClassSelectorColumn)MatchScene.GetField(menu, "_classSelectorColumn"));
            }
            ((Assets.Scripts.Mono.Menus.RightBodies.ChooseClassBody)MatchScene.GetField(menu, "_classInfoBody")).FightButton.onClick.Invoke();
            TapClass(menu, bot);
            ((Assets.Scripts.Mono.Menus.RightBodies.ChooseClassBody)MatchScene.GetField(menu, "_opponentInfoBody")).FightButton.onClick.Invoke();
            UnityEngine.UI.Button fury = (UnityEngine.UI.Button)MatchScene.GetField(MatchScene.GetField(MatchScene.GetField(menu, "_versusPanel"), "_furyModule"), "_chooseFuryButton");
            Assert.True(GameTest.StepUntil(delegate { return fury.gameObject.activeInHierarchy; }), "no fury choice");
            fury.onClick.Invoke();
            Assert.True(GameTest.StepUntil(delegate { return Application.loadedLevelName == GameSessionScene.Name; }), "the match scene was not loaded");
            LocalMatch match = new LocalMatch();
            match.Listen();
            match.WaitForTheMulligan();
            return match;
        }

        // The class tapped on the class column, when given.
        private static void TapClass(Assets.Scripts.Mono.Menus.MenuUIManager menu, CharacterClassType type)
        {
            if (type != CharacterClassType.None)
            {
                Assets.Scripts.Mono.Menus.LeftColumns.ClassSelectorColumn classes = (Assets.Scripts.Mono.Menus.LeftColumns.ClassSelectorColumn)MatchScene.GetField(menu, "_classSelectorColumn");
                classes.ClassSelector.Buttons.Single(b => ((Assets.Scripts.Mono.Menus.Components.ClassSelectorButton)b).ClassType == type).Btn.onClick.Invoke();
                Assert.Equal(type, classes.ClassSelector.SelectedCharacterType);
            }
        }

        public static LocalMatch StartSolo()
        {
            BootAndLogIn();
            LocalMatch match = PrepareSolo();
            match.EnterMatchScene();
            return match;
        }

        // A short solo match (mulligan, a card, end of turn, the bot's turn, concession), each command the server
        // receives kept as it was sent (GameSession's own recording starts only with the game and is switched off),
        // then written with the game's GameReplayer to the Replays folder.
        public static LocalMatch RecordSoloMatch()
        {
            List<GameCommand> sent = new List<GameCommand>();
            int seed = 0;
            LocalMatch match = PrepareSolo(delegate(NetworkGateway gateway)
            {
                gateway.OnCommandSent = delegate(GameCommand command)
                {
                    if (command is InitializeGameCommand)
                    {
                        seed = ((InitializeGameCommand)command).Seed;
                    }
                    if (command.Receiver == ActorType.Server && !(command is StartServerCommand))
                    {
                        sent.Add((GameCommand)command.Clone());
                    }
                };
            });
            match._recorded = sent;
            match.EnterMatchScene();
            match.Mulligan();
            Assert.True(match.PumpUntilPlayerTurn());
            Card card = match.Client.GetPlayableCards(ActorType.Player1).First();
            match.Send(new PlayCardCommand { Sender = ActorType.Player1, Receiver = ActorType.Server, TargetPlayerType = PlayerType.Player, CardId = card.SessionId });
            match.Send(new EndTurnCommand { Sender = ActorType.Player1, Receiver = ActorType.Server });
            Assert.True(match.PumpUntilPlayerTurn());
            match.Send(new ConcedeCommand { Sender = ActorType.Player1, Receiver = ActorType.Server });
            Assert.NotNull(match.Ended);

            GameReplayer recorder = new GameReplayer { Seed = seed, Player1Deck = DeckManager.Default.Player1Deck, Player2Deck = DeckManager.Default.Player2Deck };
            recorder.CreateReplayFile();
            foreach (GameCommand command in sent)
            {
                recorder.AppendGameCommandToReplayFile(command);
            }
            recorder.CloseReplayFile();
            return match;
        }

        public void Send(GameCommand command)
        {
            NetworkGatewayManager.Default.Send(command);
        }

        public void Mulligan()
        {
            Hud.Buttons.MulliganConfirmButton.onClick.Invoke();
        }

        public bool PumpUntil(Func<bool> condition)
        {
            return GameTest.StepUntil(condition);
        }

        public bool PumpUntilPlayerTurn()
        {
            return PumpUntil(delegate { return Client.ActivePlayer == ActorType.Player1 && Server.CurrentGameState == GameState.GameStarted; });
        }

        // The HUD ready for the player's hand: no animation of the match running or waiting (UIManager's graphic events).
        public bool HudIdle
        {
            get
            {
                UIManager ui = UnityEngine.Object.FindObjectOfType<UIManager>();
                return ui != null && !((Assets.Scripts.GraphicEvents.GraphicEventManager)MatchScene.GetField(ui, "_graphicEventManager")).WaitingForGraphicEvents;
            }
        }

        // The player's turns by the simple policy below to the match's end.
        public bool PlayToTheEnd()
        {
            return GameTest.StepUntil(delegate
            {
                PlayNext();
                return _ended != null;
            });
        }

        // A simple policy for the player's turn, an action each time the HUD shows the player's turn (its end-turn button
        // on) and is idle, made with the player's fingers: the fury button when ready, the slot of a card that can act
        // pulled (the weapon strikes), the Rabbid dragged towards the bot while out of the weapon's range, a card dragged
        // from the hand for an empty slot or a colorless one, once a turn any other card but a weapon, else the end-turn
        // button.
        public void PlayNext()
        {
            SessionHUD hud = Hud;
            if (_ended != null || hud == null || !hud.Buttons.EndTurnButton.interactable || !hud.Buttons.EndTurnButton.gameObject.activeInHierarchy || !HudIdle)
            {
                return;
            }
            GameSession s = Client;
            if (_turn != s.CurrentTurn)
            {
                _turn = s.CurrentTurn;
                _actions = 0;
                _replaced = false;
            }
            Card activable = s.GetCurrentlyActivableCards(ActorType.Player1).FirstOrDefault();
            // only a card that the HUD shows a slot for can be dropped (the tutorial hides some)
            List<Card> playable = s.GetPlayableCards(ActorType.Player1).Where(c => c.CardType == CardType.Colorless || hud.Slots.PlayerSlotsList.Exists(g => g.Type.ToString() == c.CardType.ToString() && g.gameObject.activeInHierarchy)).OrderBy(c => c.CardType != CardType.Weapon).ToList();
            Card weapon = s.GetWeapon(ActorType.Player1);
            if (!_struck && s.GetHand(ActorType.Player1).Concat(new[] { weapon }).Any(c => c != null && c.CardType == CardType.Weapon))
            {
                // with a weapon, no other card (some push the bot away) before its first strike
                playable.RemoveAll(c => c.CardType != CardType.Weapon);
            }
            Card card = playable.FirstOrDefault(c => c.CardType == CardType.Colorless || s.GetEquipedCard(ActorType.Player1, c.CardType) == null);
            Card other = _replaced ? null : playable.FirstOrDefault(c => c.CardType != CardType.Weapon);
            int opponent = s.GetCharacterPosition(ActorType.Player2);
            int closer = s.GetReachablePositionsWithMoveAction(ActorType.Player1).OrderBy(p => Math.Abs(p - opponent)).DefaultIfEmpty(-1).First();
            if (_actions++ >= 15)
            {
                hud.Buttons.EndTurnButton.onClick.Invoke();
            }
            else if (s.IsFuryUnleashable(ActorType.Player1) && hud.Fury.PlayerButton.gameObject.activeInHierarchy)
            {
                hud.Fury.PlayerButton.onClick.Invoke();
            }
            else if (activable != null)
            {
                _struck |= activable.CardType == CardType.Weapon;
                PullSlot(activable);
            }
            else if (weapon != null && closer >= 0 && s.GetDistanceBetweenPlayers() > weapon.GetAttackRange() && Math.Abs(closer - opponent) < s.GetDistanceBetweenPlayers())
            {
                DragTheRabbid(closer);
            }
            else if (card != null || other != null)
            {
                _replaced = card == null;
                DragFromTheHand(card ?? other);
            }
            else
            {
                hud.Buttons.EndTurnButton.onClick.Invoke();
            }
        }

        // A finger put down on the card in the hand, moved up over the board and lifted there.
        public void DragFromTheHand(Card card)
        {
            Finger finger = new Finger(UnityEngine.Object.FindObjectOfType<SessionCards>().FindHandCard(card).transform, Finger.Hand);
            finger.MoveTo(null, Finger.Board);
            finger.Lift();
        }

        // The card's slot on the HUD pulled down and let go.
        public void PullSlot(Card card)
        {
            GameObject slot = Hud.Slots.GetGraphicSlot(true, card.CardType).gameObject;
            UnityEngine.EventSystems.PointerInput.Drag(slot, Finger.Hand, Finger.Hand + new Vector2(0f, -150f));
            BootScene.StepFrame();
        }

        // A finger put down on the player's Rabbid, moved onto the board's square and lifted there.
        public void DragTheRabbid(int square)
        {
            SessionArena arena = UnityEngine.Object.FindObjectOfType<SessionArena>();
            Finger finger = new Finger(arena.PlayerRoot.GetComponentInChildren<RabbidCharacter>().transform, Finger.Board);
            finger.MoveTo(arena.BoardTiles[square].transform, Finger.Board);
            finger.Lift();
        }

        // After the match's end: the end screen's skip button once it shows, then a tap on the XP popup once its bar is
        // filled, as a player does until the menu comes back.
        public void TapEndScreens()
        {
            SessionHUD hud = Hud;
            if (hud != null && hud.EndGame != null && hud.EndGame.gameObject.activeInHierarchy)
            {
                ((UnityEngine.UI.Button)MatchScene.GetField(hud.EndGame, "_skipScreenButton")).onClick.Invoke();
            }
            else if (hud != null && Reward(hud).gameObject.activeInHierarchy && Reward(hud).enabled)
            {
                // a level's reward, its tap to continue on once the panel has animated in
                Reward(hud).onClick.Invoke();
            }
            else if (hud != null && hud.IsXpAnimComplete())
            {
                Finger.Tap(null);
            }
        }

        private static UnityEngine.UI.Button Reward(SessionHUD hud)
        {
            return (UnityEngine.UI.Button)MatchScene.GetField(MatchScene.GetField(hud, "_rewardModule"), "_tapToContinueButton");
        }

        // The server's answer to the last command it treated (valid or refused).
        public NotifyIdleServerCommand LastIdle()
        {
            return (NotifyIdleServerCommand)_received.Last(command => command is NotifyIdleServerCommand);
        }
    }

    // A finger of the player on the match's screen, through TouchScript (the stand-in's touches carry their hit): put
    // down on what it touches at a point of the screen, moved, lifted, a frame passing at each.
    public class Finger
    {
        // a point of the hand (the bottom of the screen) and one above, over the board and the HUD's slots
        public static readonly Vector2 Hand = new Vector2(960f, 100f);
        public static readonly Vector2 Board = new Vector2(960f, 540f);

        private static int _ids;
        private readonly TouchScript.TouchPoint _touch;

        public Finger(Transform on, Vector2 at)
        {
            _touch = new TouchScript.TouchPoint(++_ids, at);
            _touch.Hit = on != null ? new TouchScript.Hit.TouchHit(on) : null;
            TouchScript.TouchManagerInstance.Instance.RaiseTouchesBegan(new List<TouchScript.ITouch> { _touch });
            BootScene.StepFrame();
        }

        public void MoveTo(Transform on, Vector2 at)
        {
            _touch.Position = at;
            _touch.Hit = on != null ? new TouchScript.Hit.TouchHit(on) : null;
            TouchScript.TouchManagerInstance.Instance.RaiseTouchesMoved(new List<TouchScript.ITouch> { _touch });
            BootScene.StepFrame();
        }

        public void Lift()
        {
            TouchScript.TouchManagerInstance.Instance.RaiseTouchesEnded(new List<TouchScript.ITouch> { _touch });
            BootScene.StepFrame();
        }

        // Put down and lifted on the same thing (or on nothing but the screen).
        public static void Tap(Transform on)
        {
            new Finger(on, Board).Lift();
        }
    }

    public class MatchTests : GameTest
    {
        [Fact]
        public void ASoloMatchAgainstTheBotIsPlayedThroughMenuUntilTheConcession()
        {
            LocalMatch match = LocalMatch.StartSolo();
            GameSession client = match.Client;
            Assert.Equal(ActorType.Player1, client.Owner);
            Assert.Equal(GameState.WaitingForMulligan, client.CurrentGameState);
            Assert.Equal(5, client.GetCardsInHandCount(ActorType.Player1));

            // The mulligan: two cards tapped, then confirmed; two others come in their place.
            List<GraphicCard3d> tapped = UnityEngine.Object.FindObjectOfType<SessionCards>().GraphicMulligan.GraphicCards.Take(2).ToList();
            List<int> rerolled = tapped.Select(c => c.LogicCard.SessionId).ToList();
            int drawPile = match.Server.GetDrawPile(ActorType.Player1).Count();
            tapped.ForEach(c => Finger.Tap(c.transform));
            match.Mulligan();
            Assert.True(GameTest.StepUntil(delegate { return client.HasAlreadyPerformedMulligan(ActorType.Player1); }));
            Assert.True(client.HasAlreadyPerformedMulligan(ActorType.Player2), "the bot did not answer the mulligan");
            Assert.Equal(5, client.GetCardsInHandCount(ActorType.Player1));
            Assert.Equal(drawPile, match.Server.GetDrawPile(ActorType.Player1).Count());
            Assert.Equal(Hand(match.Server), Hand(client));
            Assert.True(match.PumpUntilPlayerTurn(), "the player's turn never came");

            // Play the cheapest playable card: it leaves the hand and its cost is paid.
            Card card = client.GetPlayableCards(ActorType.Player1).OrderBy(c => client.GetCardCost(c)).First();
            int energy = client.GetCharacterCurrentEnergy(ActorType.Player1);
            int cost = client.GetCardCost(card);
            int handSize = client.GetCardsInHandCount(ActorType.Player1);
            match.Send(new PlayCardCommand { Sender = ActorType.Player1, Receiver = ActorType.Server, TargetPlayerType = PlayerType.Player, CardId = card.SessionId });
            Assert.True(match.LastIdle().SourceCommandValid);
            Assert.DoesNotContain(client.GetHand(ActorType.Player1), c => c.SessionId == card.SessionId);
            Assert.Equal(handSize - 1, client.GetCardsInHandCount(ActorType.Player1));
            Assert.Equal(energy - cost, client.GetCharacterCurrentEnergy(ActorType.Player1));
            Assert.Equal(energy - cost, match.Server.GetCharacterCurrentEnergy(ActorType.Player1));

            // Move to a reachable square: moves are spent by the distance.
            List<int> reachable = client.GetReachablePositionsWithMoveAction(ActorType.Player1).ToList();
            if (reachable.Count > 0)
            {
                int destination = reachable[0];
                int moves = client.GetCharacterRemainingMoves(ActorType.Player1);
                int distance = client.GetDistanceToPlayer(ActorType.Player1, destination);
                match.Send(new MoveActionCommand { Sender = ActorType.Player1, Receiver = ActorType.Server, TargetPlayerType = PlayerType.Player, Position = destination });
                Assert.Equal(destination, client.GetCharacterPosition(ActorType.Player1));
                Assert.Equal(destination, match.Server.GetCharacterPosition(ActorType.Player1));
                Assert.Equal(moves - distance, client.GetCharacterRemainingMoves(ActorType.Player1));
            }

            // End the turn: the bot plays its own and gives the turn back.
            int turn = client.CurrentTurn;
            int botCommands = match.Received.Count(c => c is PlayerGameCommand && c.Receiver == ActorType.AllPlayers);
            match.Send(new EndTurnCommand { Sender = ActorType.Player1, Receiver = ActorType.Server });
            Assert.True(match.PumpUntilPlayerTurn(), "the bot did not give the turn back");
            Assert.Equal(turn + 1, client.CurrentTurn);
            // The new turn's cards are known alike on the client and the server; the bot's only by their count.
            Assert.Equal(Hand(match.Server), Hand(client));
            Assert.Equal(match.Server.GetCardsInHandCount(ActorType.Player2), client.GetCardsInHandCount(ActorType.Player2));
            Assert.True(match.Received.Count(c => c is EndTurnCommand) >= 2);
            Assert.True(match.Received.Count(c => c is PlayerGameCommand && c.Receiver == ActorType.AllPlayers) > botCommands + 1);

            match.Send(new ConcedeCommand { Sender = ActorType.Player1, Receiver = ActorType.Server });
            Assert.NotNull(match.Ended);
            Assert.Equal(ActorType.Player1, match.Ended.GameResultInfos.Player);
            Assert.Equal(GameResult.Lose, match.Ended.GameResultInfos.Result);
            Assert.Equal(GameState.Finished, client.CurrentGameState);
            Assert.True(client.IsGameFinished());
            // Menu's end of game: the match's gateway is gone.
            Assert.Null(NetworkGatewayManager.Default);
        }

        // A solo match played to a death by the simple policy above (the fury cycles a card back into the draw pile,
        // so neither side runs dry), after one left for the main menu whose server then ended it unseen: the new
        // match starts from a fresh node session.
        [Fact]
        public void ASoloMatchIsPlayedToItsEndAfterOneWhoseEndNeverReachedTheMenu()
        {
            // the left match: its server started (Menu.OnGameMapLoaded), then the player back in the main menu
            LocalMatch.BootAndLogIn();
            LocalMatch left = LocalMatch.PrepareSolo();
            left.Listen();
            Menu.OnGameMapLoaded();
            GameSession leftServer = left.Server;
            Menu.OnMainmenuLoaded();
            leftServer.OnGameCommand(new ConcedeCommand { Sender = ActorType.Player1, Receiver = ActorType.Server });
            Assert.Null(left.Ended);

            LocalMatch match = LocalMatch.PrepareSolo();
            match.EnterMatchScene();
            match.Mulligan();
            Assert.True(match.PlayToTheEnd(), "the match did not end");

            Assert.NotNull(match.Ended);
            Assert.Equal(GameLostCause.Death, match.Ended.GameResultInfos.Cause);
            ActorType loser = match.Ended.GameResultInfos.Result == GameResult.Win ? ActorType.Player2 : ActorType.Player1;
            Assert.Equal(0, match.Server.GetCharacterLife(loser));
            // the bot's simulations play on clones: no player has played more turns than the match has had
            Assert.True(match.Server.GetPlayedTurnCount(ActorType.Player1) <= match.Server.CurrentTurn);
            Assert.True(match.Server.GetPlayedTurnCount(ActorType.Player2) <= match.Server.CurrentTurn);
        }

        [Fact]
        public void AConcessionDuringTheMulliganEndsTheMatchWithItsCauseForBothPlayers()
        {
            LocalMatch match = LocalMatch.StartSolo();
            Assert.Equal(GameState.WaitingForMulligan, match.Server.CurrentGameState);

            match.Send(new ConcedeCommand { Sender = ActorType.Player1, Receiver = ActorType.Server });

            Assert.NotNull(match.Ended);
            List<GameResultInfos> results = match.Received.OfType<NotifyGameEndCommand>().Select(command => command.GameResultInfos).ToList();
            Assert.Equal(2, results.Count);
            GameResultInfos player = results.Single(result => result.Player == ActorType.Player1);
            GameResultInfos bot = results.Single(result => result.Player == ActorType.Player2);
            Assert.Equal(GameResult.Lose, player.Result);
            Assert.Equal(GameResult.Win, bot.Result);
            Assert.Same(player, match.Ended.GameResultInfos);
            Assert.Equal(GameLostCause.Concede, player.Cause);
            Assert.Equal(GameLostCause.Concede, bot.Cause);
        }

        [Fact]
        public void InvalidCommandsAreRefusedWithTheirValidityAndChangeNothing()
        {
            LocalMatch match = LocalMatch.StartSolo();
            GameSession client = match.Client;
            GameSession server = match.Server;

            // The mulligan: a card rerolled twice, a card not in hand, a second mulligan.
            Card first = client.GetHand(ActorType.Player1).First();
            AssertRefused(match, new MulliganCommand { Sender = ActorType.Player1, Receiver = ActorType.Server, RerolledCardsId = new List<int> { first.SessionId, first.SessionId } }, CommandValidity.CantRerollSameCardTwice);
            AssertRefused(match, new MulliganCommand { Sender = ActorType.Player1, Receiver = ActorType.Server, RerolledCardsId = new List<int> { 9999 } }, CommandValidity.CantRerollCardNotInHand);
            match.Mulligan();
            AssertRefused(match, new MulliganCommand { Sender = ActorType.Player1, Receiver = ActorType.Server, RerolledCardsId = new List<int>() }, CommandValidity.CantPerformMulliganRightNow);
            Assert.True(match.PumpUntilPlayerTurn());

            int handSize = client.GetCardsInHandCount(ActorType.Player1);
            int position = client.GetCharacterPosition(ActorType.Player1);
            AssertRefused(match, new PlayCardCommand { Sender = ActorType.Player1, Receiver = ActorType.Server, CardId = 9999 }, CommandValidity.CardNotInHand);
            Card unplayable = client.GetHand(ActorType.Player1).FirstOrDefault(c => client.GetCardCost(c) > client.GetCharacterCurrentEnergy(ActorType.Player1));
            if (unplayable != null)
            {
                AssertRefused(match, new PlayCardCommand { Sender = ActorType.Player1, Receiver = ActorType.Server, CardId = unplayable.SessionId }, CommandValidity.NotEnoughEnergyToPlayCard);
            }
            // Out of reach: the opponent's square, and the far end of the board.
            int opponent = client.GetCharacterPosition(ActorType.Player2);
            int farEnd = opponent < position ? 8 : 0;
            AssertRefused(match, new MoveActionCommand { Sender = ActorType.Player1, Receiver = ActorType.Server, TargetPlayerType = PlayerType.Player, Position = opponent }, CommandValidity.UnreachablePosition, CommandValidity.NotEnoughRemainingMoves);
            if (client.GetDistanceToPlayer(ActorType.Player1, farEnd) > client.GetCharacterRemainingMoves(ActorType.Player1))
            {
                AssertRefused(match, new MoveActionCommand { Sender = ActorType.Player1, Receiver = ActorType.Server, TargetPlayerType = PlayerType.Player, Position = farEnd }, CommandValidity.NotEnoughRemainingMoves);
            }
            AssertRefused(match, new EndTurnCommand { Sender = ActorType.Player2, Receiver = ActorType.Server }, CommandValidity.PlayerIsNotActive);
            AssertRefused(match, new SelectFuryCommand { Sender = ActorType.Player1, Receiver = ActorType.Server, FuryCardIndex = 1 }, CommandValidity.CantSelectFuryTwice);
            AssertRefused(match, new NextReplayStepCommand { Sender = ActorType.Player1, Receiver = ActorType.Server }, CommandValidity.NotAReplayGame);
            Assert.Equal(handSize, client.GetCardsInHandCount(ActorType.Player1));
            Assert.Equal(position, client.GetCharacterPosition(ActorType.Player1));
            Assert.Equal(ActorType.Player1, server.ActivePlayer);

            match.Send(new ConcedeCommand { Sender = ActorType.Player1, Receiver = ActorType.Server });
            Assert.NotNull(match.Ended);
            Assert.Equal(CommandValidity.GameIsAlreadyFinished, Validity(server, new EndTurnCommand { Sender = ActorType.Player1, Receiver = ActorType.Server }));
        }

        [Fact]
        public void TheCheatPanelsAutoWinEndsTheLocalMatchWithThePlayerWinning()
        {
            LocalMatch match = StartWithCheatPanel(false);

            // Its energy button fills every slot (10) and every point of energy, on the server and the client.
            GUI.ClickNextButton("Unlock Energy");
            BootScene.StepFrame();
            Assert.Equal(10, match.Server.GetCharacterEnergySlots(ActorType.Player1));
            Assert.Equal(10, match.Server.GetCharacterCurrentEnergy(ActorType.Player1));
            Assert.Equal(10, match.Client.GetCharacterEnergySlots(ActorType.Player1));
            Assert.Equal(10, match.Client.GetCharacterCurrentEnergy(ActorType.Player1));

            // 666 damage to the opponent; a raised guard takes a frontal hit whole and breaks, then the next one wins.
            bool guarded = match.Server.IsCharacterGuardActivated(ActorType.Player2);
            int life = match.Server.GetCharacterLife(ActorType.Player2);
            GUI.ClickNextButton("Auto Win");
            BootScene.StepFrame();
            if (match.Ended == null)
            {
                Assert.True(guarded, "the auto win did not end the match");
                Assert.Equal(life, match.Server.GetCharacterLife(ActorType.Player2));
                Assert.False(match.Server.IsCharacterGuardActivated(ActorType.Player2));
                GUI.ClickNextButton("Auto Win");
                BootScene.StepFrame();
            }

            Assert.NotNull(match.Ended);
            Assert.Equal(GameResult.Win, match.Ended.GameResultInfos.Result);
            Assert.Equal(ActorType.Player1, match.Ended.GameResultInfos.Player);
            Assert.True(match.Server.GetCharacterLife(ActorType.Player2) <= 0);
            Assert.Equal(GameState.Finished, match.Server.CurrentGameState);
            Assert.True(StepUntil(delegate { return match.Hud.Stats.OpponentHealthPointsText.text == "0"; }), "the HUD shows the bot at " + match.Hud.Stats.OpponentHealthPointsText.text);
        }

        // The player's turns ended with the HUD's button until a hit of the bot wounds the player: the HUD shows the
        // wound, then the full life once the cheat panel's Restore Life is pressed and the options popup closed.
        [Fact]
        public void TheCheatPanelsRestoreLifeGivesAWoundedPlayerBackItsStartingLife()
        {
            LocalMatch match = StartWithCheatPanel(true);
            string wounded = match.Client.GetCharacterLife(ActorType.Player1).ToString();
            Assert.NotEqual(GlobalConstants.InitialHitPoints.ToString(), wounded);
            Assert.Equal(wounded, match.Hud.Stats.PlayerHealthPointsText.text);

            GUI.ClickNextButton("Restore Life");
            BootScene.StepFrame();
            Assert.Equal(GlobalConstants.InitialHitPoints, match.Server.GetCharacterLife(ActorType.Player1));
            Assert.Equal(GlobalConstants.InitialHitPoints, match.Client.GetCharacterLife(ActorType.Player1));
            match.Hud.Options.CloseButton.onClick.Invoke();
            Assert.True(StepUntil(delegate { return match.HudIdle && match.Hud.Stats.PlayerHealthPointsText.text == GlobalConstants.InitialHitPoints.ToString(); }), "the HUD shows " + match.Hud.Stats.PlayerHealthPointsText.text);
        }

        // Cheats on in the menu's settings, a match to the player's turn (once the bot has hit the player, when asked,
        // the player's turns ended with the HUD's button until then), then the HUD's options button, whose popup shows
        // the cheat panel that SessionHUD makes.
        private static LocalMatch StartWithCheatPanel(bool wounded)
        {
            LocalMatch match = LocalMatch.FromTheMenu(true);
            match.Mulligan();
            Assert.True(StepUntil(delegate
            {
                bool ready = match.Hud.Buttons.EndTurnButton.interactable && match.HudIdle;
                if (ready && wounded && match.Client.GetCharacterLife(ActorType.Player1) == GlobalConstants.InitialHitPoints)
                {
                    match.Hud.Buttons.EndTurnButton.onClick.Invoke();
                    return false;
                }
                return ready;
            }), "the player's turn never came");
            match.Hud.Buttons.OptionsButton.onClick.Invoke();
            Assert.True(UnityEngine.Object.FindObjectOfType<CheatUi>().gameObject.activeInHierarchy);
            return match;
        }

        [Fact]
        public void TheDebugBoardsButtonsDriveTheMatch()
        {
            LocalMatch.BootAndLogIn();
            LocalMatch match = LocalMatch.PrepareSolo();
            match.Listen();
            GameObject board = new GameObject("DebugUI");
            board.AddComponent<DebugUIResources>();
            board.AddComponent<DebugUI>();
            BootScene.StepFrame();
            // DebugUI.Start starts the local server and says the client is ready; the fury is the picker's part.
            Assert.Equal(ActorType.Player1, match.Client.Owner);
            int fury = Globals.CharacterClassesDatabase.GetCharacterClass(DeckManager.Default.LocalPlayerDeck.Class).GetFuryCardIndex(0);
            match.Send(new SelectFuryCommand { Sender = ActorType.Player1, Receiver = ActorType.Server, FuryCardIndex = fury });
            Assert.Equal(GameState.WaitingForMulligan, match.Server.CurrentGameState);

            // The board shows its buttons to the active player; before the mulligan, whoever starts.
            if (match.Client.ActivePlayer != ActorType.Player1)
            {
                match.Send(new MulliganCommand { Sender = ActorType.Player1, Receiver = ActorType.Server, RerolledCardsId = new List<int>() });
            }
            else
            {
                GUI.ClickNextButton("Mul");
                BootScene.StepFrame();
            }
            Assert.True(match.Client.HasAlreadyPerformedMulligan(ActorType.Player1));
            Assert.True(BoardPumpUntilPlayerTurn(match));

            Card card = match.Client.GetPlayableCards(ActorType.Player1).First();
            int handSize = match.Client.GetCardsInHandCount(ActorType.Player1);
            GUI.ClickNextButton(card.CardInfo.Name);
            BootScene.StepFrame();
            Assert.Equal(handSize - 1, match.Client.GetCardsInHandCount(ActorType.Player1));

            if (match.Client.GetReachablePositionsWithMoveAction(ActorType.Player1).Any() && match.Client.GetCharacterRemainingMoves(ActorType.Player1) > 0)
            {
                int destination = match.Client.GetReachablePositionsWithMoveAction(ActorType.Player1).First();
                GUI.ClickNextButton("Go");
                BootScene.StepFrame();
                Assert.Equal(destination, match.Client.GetCharacterPosition(ActorType.Player1));
            }

            int turn = match.Client.CurrentTurn;
            GUI.ClickNextButton("End Turn");
            BootScene.StepFrame();
            Assert.Equal(ActorType.Player2, match.Server.ActivePlayer);
            Assert.True(BoardPumpUntilPlayerTurn(match), "the bot did not give the turn back");
            Assert.Equal(turn + 1, match.Client.CurrentTurn);
        }

        [Fact]
        public void AReplayFileOfAPlayedMatchIsReplayedStepByStepThroughReplayMode()
        {
            LocalMatch.BootAndLogIn();
            LocalMatch match = LocalMatch.RecordSoloMatch();
            List<GameCommand> sent = match.Recorded;
            List<int> hand = match.Client.GetHand(ActorType.Player1).Select(c => c.DatabaseId).ToList();
            int[] positions = { match.Client.GetCharacterPosition(ActorType.Player1), match.Client.GetCharacterPosition(ActorType.Player2) };
            int[] lives = { match.Client.GetCharacterLife(ActorType.Player1), match.Client.GetCharacterLife(ActorType.Player2) };
            int turn = match.Client.CurrentTurn;
            Menu.OnMainmenuLoaded();

            // The replay: the server reads the file when the match scene starts it; each press of the end turn
            // button (UIManager in replay mode) plays the next command.
            GameReplayer.ReplayFileToLoad = null;
            Menu.SetExecMode(ExecMode.Replay);
            Menu.InitializeGameBasedOnExecMode();
            LocalMatch replay = new LocalMatch();
            replay.Listen();
            Menu.OnGameMapLoaded();
            Assert.Equal(ActorType.Player1, replay.Client.Owner);
            for (int step = 0; step < sent.Count && replay.Ended == null; step++)
            {
                replay.Send(new NextReplayStepCommand { Sender = ActorType.Player1, Receiver = ActorType.Server });
            }

            Assert.NotNull(replay.Ended);
            Assert.Equal(GameResult.Lose, replay.Ended.GameResultInfos.Result);
            Assert.Equal(turn, replay.Client.CurrentTurn);
            Assert.Equal(hand, replay.Client.GetHand(ActorType.Player1).Select(c => c.DatabaseId).ToList());
            Assert.Equal(positions, new[] { replay.Client.GetCharacterPosition(ActorType.Player1), replay.Client.GetCharacterPosition(ActorType.Player2) });
            Assert.Equal(lives, new[] { replay.Client.GetCharacterLife(ActorType.Player1), replay.Client.GetCharacterLife(ActorType.Player2) });
        }

        // The board without the match scene: its Display hides the UIManager, which says at each turn start that the
        // client is ready; the board says it only at its Start, so its player says it at each turn start.
        private static bool BoardPumpUntilPlayerTurn(LocalMatch match)
        {
            return StepUntil(delegate
            {
                if (match.Server.IsWaitingForPlayersToBeReady())
                {
                    match.Send(new NotifyClientIsReadyCommand { Sender = ActorType.Player1, Receiver = ActorType.Server });
                }
                return match.Client.ActivePlayer == ActorType.Player1 && match.Server.CurrentGameState == GameState.GameStarted;
            });
        }

        private static List<string> Hand(GameSession session)
        {
            return session.GetHand(ActorType.Player1).Select(c => c.SessionId + ":" + c.DatabaseId).OrderBy(c => c).ToList();
        }

        private static CommandValidity Validity(GameSession server, GameCommand command)
        {
            command.DetermineActualTargetPlayer();
            return command.Validate(server);
        }

        // The server refuses the command (its idle answer says so) for one of the given reasons.
        private static void AssertRefused(LocalMatch match, GameCommand command, params CommandValidity[] expected)
        {
            Assert.Contains(Validity(match.Server, command), expected);
            int answers = match.Received.Count;
            match.Send(command);
            Assert.True(match.Received.Count > answers, "no answer to " + command.GetType().Name);
            Assert.False(match.LastIdle().SourceCommandValid, command.GetType().Name + " was accepted");
        }
    }
}
