using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using Assets.Scripts;
using Assets.Scripts.DataHolders;
using Assets.Scripts.NetworkClasses;
using Backend;
using Boot;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class OnlineMatchTests : GameTest
    {
        [Fact]
        public void TheMatchmakingResultStartsTheOnlineGameThroughMenu()
        {
            RunBootFlow();
            ProfileSession session = LogIn(Menu.ClientProfileSession);
            MatchInfo found = null;
            bool ready = false;
            MatchmakingClient client = StartMatchmaking(GameMode.BasicPractice, delegate (object sender, MatchInfo info) { found = info; }, delegate { ready = true; });
            try
            {
                Assert.True(StepUntil(delegate { return ready; }));

                BackendMatchInfo match = Backend.Matches.Find(delegate (BackendMatchInfo m) { return m.PlayerIdA == session.Profile.id; });
                Assert.NotNull(match);
                Assert.Equal("bot", found.OpponentType);
                Assert.Equal(ExecMode.Multiplayer, Menu.CurrentExecMode);
                Assert.NotNull(Menu.ClientGameSession);
                NodeNetworkGateway gateway = Assert.IsType<NodeNetworkGateway>(NetworkGatewayManager.Default);
                Assert.False(gateway.ShouldLoopBack);
                Assert.Equal(session.Profile.token, gateway.PlayerToken);
                Assert.Equal(match.StorageKey, NodeSessionManager.Default.StorageKey);
                Assert.True(NodeSessionManager.Default.IsPlayerA);
                Assert.True(StepUntil(delegate { return Backend.RequestLog.Contains("POST /commands/v1/poll"); }));
            }
            finally
            {
                EndMatch(client);
            }
        }

        // PvP from the menu (Play, PvP, Fight) with nobody else searching, entered after Practice's opponent screen and
        // back by a player who has played with a deck: the class screen shows the class's decks with that one chosen;
        // the menu asks with it for any opponent class and the backend's bot comes with a class that the game manages,
        // shown on the versus panel and loaded by the match scene, with no error.
        [Fact]
        public void APvpSearchWithNobodyElseMeetsABotOfARealClass()
        {
            RunBootFlow();
            Assets.Scripts.Mono.Menus.MenuUIManager menu = MenuScene.Build();
            MenuScene.LogInAsGuest(menu);
            // as a match launched with the deck leaves it
            DeckHolder played = Menu.ClientProfileSession.DecksCollection.First(d => GameTools.IsPlayableCharacterClassType(d.Class) && Menu.ClientProfileSession.IsCharacterClassUnlocked(d.Class));
            Menu.ClientProfileSession.SetLastUsedDeck(played.Id, played.Class);
            Assets.Scripts.Mono.Menus.LeftColumns.PlayModeSelectorColumn modes = (Assets.Scripts.Mono.Menus.LeftColumns.PlayModeSelectorColumn)MatchScene.GetField(menu, "_playModeSelectorColumn");
            Assets.Scripts.Mono.Menus.LeftColumns.ClassSelectorColumn classes = (Assets.Scripts.Mono.Menus.LeftColumns.ClassSelectorColumn)MatchScene.GetField(menu, "_classSelectorColumn");
            Assets.Scripts.Mono.Menus.MenuHeader header = ((Assets.Scripts.Mono.Menus.MenuSkeleton)MatchScene.GetField(menu, "_menuSkeleton")).Header;
            Assert.Empty(MenuScene.Logged(delegate
            {
                ((Assets.Scripts.Mono.Menus.LeftColumns.MainMenuColumn)MatchScene.GetField(menu, "_mainMenuColumn")).PlayButtonClickedEvent.Invoke();
                modes.ArcadeButtonClickedEvent.Invoke();
                ((Assets.Scripts.Mono.Menus.RightBodies.ChooseClassBody)MatchScene.GetField(menu, "_classInfoBody")).FightButton.onClick.Invoke();
                header.BackButtonClickedEvent.Invoke();
                header.BackButtonClickedEvent.Invoke();
                modes.QuickFightButtonClickedEvent.Invoke();
                Assert.Equal(played.Id, classes.GetActiveDeckSelector().SelectedDeck.Id);
                ((Assets.Scripts.Mono.Menus.RightBodies.ChooseClassBody)MatchScene.GetField(menu, "_classInfoBody")).FightButton.onClick.Invoke();
                UnityEngine.UI.Button fury = (UnityEngine.UI.Button)MatchScene.GetField(MatchScene.GetField(MatchScene.GetField(menu, "_versusPanel"), "_furyModule"), "_chooseFuryButton");
                Assert.True(StepUntil(delegate { return fury.gameObject.activeInHierarchy; }), "no fury choice");
                fury.onClick.Invoke();
                Assert.True(StepUntil(delegate { return UnityEngine.Object.FindObjectOfType<Assets.Scripts.Mono.Session.SessionHUD>() != null; }), "the match scene did not load its HUD");
            }));
            Assert.Equal("bot", Menu.OpponentType);
            Assert.Equal(played.Id, DeckManager.Default.LocalPlayerDeck.Id);
            Assert.True(GameTools.IsPlayableCharacterClassType(UnityEngine.Object.FindObjectOfType<Assets.Scripts.Mono.Common.MatchInfoHolder>().OpponentClass));
            NetworkGatewayManager.Default.Terminate();
            NetworkGatewayManager.DestroyDefaultGateway();
        }

        [Fact]
        public void AnOpponentWhoseSyncLagsIsReportedDisconnected()
        {
            RunBootFlow();
            LogIn(Menu.ClientProfileSession);
            List<ActorType> disconnected = new List<ActorType>();
            bool ready = false;
            MatchmakingClient client = StartMatchmaking(GameMode.BasicPractice, delegate { }, delegate
            {
                ready = true;
                NetworkGatewayManager.Default.PlayerDisconnected += delegate (object sender, PlayerNetworkActivityChangedArgs e) { disconnected.Add(e.Player); };
            });
            try
            {
                Assert.True(StepUntil(delegate { return ready; }));

                // the bot opponent never syncs: once the first 15 s of syncs are over, its lag is over 7 s
                Assert.True(StepUntil(delegate { return disconnected.Count > 0; }));

                Assert.Equal(new List<ActorType> { ActorType.Player2 }, disconnected);
                Assert.False(NetworkGatewayManager.Default.IsPlayerConnected(ActorType.Player2));
                Assert.True(NetworkGatewayManager.Default.IsPlayerConnected(ActorType.Player1));
            }
            finally
            {
                EndMatch(client);
            }
        }

        [Fact]
        public void TwoMatchedClientsSeeEachOthersCommandsInOrder()
        {
            RunBootFlow();
            ProfileSession session = LogIn(Menu.ClientProfileSession);
            string otherMail = "online-other-" + Guid.NewGuid().ToString("N").Substring(0, 6) + "@test.local";
            Backend.AddAccount(otherMail, "secret");
            SecondClient other = new SecondClient();
            other.Call("Boot", otherMail, "secret");
            double fallback = Backend.BotFallbackSeconds;
            Backend.BotFallbackSeconds = -1;
            List<string> received = new List<string>();
            bool ready = false;
            MatchmakingClient client = StartMatchmaking(GameMode.RankedFight, delegate { }, delegate
            {
                ready = true;
                NetworkGatewayManager.Default.OnRecieveInfos += delegate (GameCommand command) { received.Add(command.GetType().Name + ":" + command.Id); };
            });
            try
            {
                other.Call("StartMatchmaking", "RankedFight");
                Assert.True(StepBothUntil(other, delegate { return ready && (bool)other.Call("IsReady"); }));
                BackendMatchInfo match = Backend.Matches.Find(delegate (BackendMatchInfo m) { return m.PlayerIdA == session.Profile.id; });
                Assert.Equal("player", NodeSessionManager.Default.OpponentType);
                Assert.Equal(match.PlayerIdB, (string)other.Call("ProfileId"));

                List<string> sent = new List<string>();
                GameCommand[] commands = new GameCommand[] { new EndTurnCommand(), new LaunchFuryCommand(), new ConcedeCommand() };
                foreach (GameCommand command in commands)
                {
                    command.Sender = ActorType.Player1;
                    command.Receiver = ActorType.Player2;
                    NetworkGatewayManager.Default.Send(command);
                    sent.Add(command.GetType().Name + ":" + command.Id);
                }
                string answer = (string)other.Call("Send", "Assets.Scripts.EndTurnCommand");

                Assert.True(StepBothUntil(other, delegate { return ((string[])other.Call("Received")).Length == 3 && received.Count == 1; }));
                Assert.Equal(sent.ToArray(), (string[])other.Call("Received"));
                Assert.Equal(new List<string> { answer }, received);
            }
            finally
            {
                Backend.BotFallbackSeconds = fallback;
                other.Call("End");
                EndMatch(client);
            }
        }

        [Fact]
        public void TheRefereesCommandsAreHeldUntilItsBatchEndsThenDeliveredInOrder()
        {
            RunBootFlow();
            ProfileSession session = LogIn(Menu.ClientProfileSession);
            List<string> received = new List<string>();
            bool ready = false;
            MatchmakingClient client = StartMatchmaking(GameMode.BasicPractice, delegate { }, delegate
            {
                ready = true;
                NetworkGatewayManager.Default.OnRecieveInfos += delegate (GameCommand command) { received.Add(command.GetType().Name + ":" + command.Id); };
            });
            SecondClient referee = new SecondClient();
            try
            {
                Assert.True(StepUntil(delegate { return ready; }));
                BackendMatchInfo match = Backend.Matches.Find(delegate (BackendMatchInfo m) { return m.PlayerIdA == session.Profile.id; });
                referee.Call("Boot", null, null);
                referee.Call("StartReferee", match.StorageKey, match.PlayerIdA, match.PlayerIdB, match.RefereeId, match.RefereeToken);
                int polls = CountPolls();

                List<string> sent = new List<string>();
                sent.Add((string)referee.Call("SendFromServer", "Assets.Scripts.NotifyTimerDataCommand"));
                sent.Add((string)referee.Call("SendFromServer", "Assets.Scripts.NotifyPileEmptiedCommand"));
                Assert.True(StepBothUntil(referee, delegate { return CountPolls() > polls + 1; }));
                for (int i = 0; i < 10; i++)
                {
                    BootScene.StepFrame();
                    referee.Call("Step");
                }
                Assert.Empty(received);

                sent.Add((string)referee.Call("SendFromServer", "Assets.Scripts.NotifyIdleServerCommand"));

                Assert.True(StepBothUntil(referee, delegate { return received.Count == 3; }));
                Assert.Equal(sent, received);
            }
            finally
            {
                referee.Call("End");
                EndMatch(client);
            }
        }

        private static int CountPolls()
        {
            return Backend.RequestLog.FindAll(delegate (string r) { return r == "POST /commands/v1/poll"; }).Count;
        }

        [Fact]
        public void AfterAMatchTheGatherersRecapEventsReachTheTrackingService()
        {
            LocalMatch.BootAndLogIn();
            WaitForTheTrackingSwitch();
            LocalMatch match = LocalMatch.PrepareSolo();
            match.EnterMatchScene();
            match.Mulligan();
            match.Send(new ConcedeCommand { Sender = ActorType.Player1, Receiver = ActorType.Server });
            Assert.NotNull(match.Ended);

            Assert.True(StepUntil(delegate { return FindEvent("custom.pvp.recap") != null && FindEvent("custom.deck.played") != null; }));

            JObject recap = FindEvent("custom.pvp.recap");
            Assert.Equal(VallaraSession.MainInstance.UserId, (string)recap["obj"]["UPlayId"]);
            Assert.Equal(DeckManager.Default.LocalPlayerDeck.Id.ToString(), (string)recap["obj"]["DeckId"]);
            Assert.Equal((int)GameMode.BasicPractice, (int)recap["obj"]["GameType"]);
            Assert.True(Backend.TrackingBatches.Exists(delegate (BackendTrackingBatch batch) { return batch.ProfileId == VallaraSession.GetInstanceBySource(VallaraSessionSource.MOBILEAUTH).ProfileId && batch.Events.Exists(delegate (string e) { return e.Contains("custom.pvp.recap"); }); }));
        }

        // The event of that type that the tracking service received for the logged-in player (earlier tests of the
        // run send theirs too).
        private static JObject FindEvent(string type)
        {
            foreach (string json in Backend.TrackingEvents)
            {
                JObject trackingEvent = JObject.Parse(json);
                if ((string)trackingEvent["type"] == type && (string)trackingEvent["obj"]["PlayerId"] == Menu.ClientProfileSession.Profile.id)
                {
                    return trackingEvent;
                }
            }
            return null;
        }

        [Fact]
        public void TheTrackingStartsAgainAfterALogoutAndANewLogin()
        {
            RunBootFlow();
            ProfileSession session = LogIn(Menu.ClientProfileSession);
            NodeProfileEventArgs loggedOut = null;
            session.RequestProfileCommand(new LogoutProfileCommand(), delegate (object sender, NodeProfileEventArgs e) { loggedOut = e; });
            Assert.True(StepUntil(delegate { return loggedOut != null; }));
            int before = Backend.TrackingBatches.Count;

            LogIn(session);
            WaitForTheTrackingSwitch();

            Assert.True(StepUntil(delegate { return Backend.TrackingBatches.Count > before; }));
            BackendTrackingBatch batch = Backend.TrackingBatches[before];
            Assert.Equal(VallaraSession.GetInstanceBySource(VallaraSessionSource.MOBILEAUTH).ProfileId, batch.ProfileId);
            Assert.Equal(session.Profile.id, (string)JObject.Parse(batch.Events[0])["obj"]["PlayerId"]);
        }

        // Events are sent only once the Ubisoft services' configuration, fetched at start, has switched them on
        // (Event_REST); a batch sent before stays pending.
        private static void WaitForTheTrackingSwitch()
        {
            OnlineService ubiservices = OnlineServiceLocator.GetOnlineService(OnlineServiceKey.VALLARA);
            FieldInfo enableEvents = typeof(UbiservicesRestClient).GetField("enableEvents", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.True(StepUntil(delegate { return (bool)enableEvents.GetValue(ubiservices); }), "the events were never switched on");
        }

        // Steps this client's frames and the other client's in turn until the condition holds (true) or time is up.
        private static bool StepBothUntil(SecondClient other, Func<bool> condition)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed > Timeout)
                {
                    return false;
                }
                BootScene.StepFrame();
                other.Call("Step");
            }
            return true;
        }

        // As the menu's fight button does (ShowChooseClassScreen, PrepareGameLaunch): the exec and game modes, the
        // selected deck, then a MatchmakingClient.
        internal static MatchmakingClient StartMatchmaking(GameMode gameMode, EventHandler<MatchInfo> matchFound, EventHandler gameReady)
        {
            Menu.SetExecMode(ExecMode.Multiplayer);
            Menu.SetGameMode(gameMode);
            DeckHolder deck = DeckManager.Default.LocalPlayerDeck;
            if (deck == null)
            {
                // a new player has no deck of its own yet: the deck the class selector would give
                deck = new DeckHolder();
                deck.Class = CharacterClassType.Knight;
            }
            DeckManager.Default.SetSelectedDeck(deck);
            MatchmakingClient client = new MatchmakingClient();
            client.MatchFound += matchFound;
            client.GameReady += gameReady;
            client.Init(gameMode, deck.Class, CharacterClassType.Any);
            return client;
        }

        internal static void EndMatch(MatchmakingClient client)
        {
            client.Dispose();
            if (NetworkGatewayManager.Default != null)
            {
                NetworkGatewayManager.Default.Terminate();
                NetworkGatewayManager.DestroyDefaultGateway();
            }
        }
    }

    // A second game client in this process, as on a second device: its own copy of the game's assembly, of the
    // engine stand-in and of this assembly, in a load context of its own, so that its statics (Menu, the sessions,
    // the gateway, the engine loop) are its own. It is driven through SecondClientEntry, by name.
    public class SecondClient
    {
        private readonly Type _entry;

        public SecondClient()
        {
            OwnContext context = new OwnContext();
            Assembly tests = context.LoadFromAssemblyPath(typeof(SecondClient).Assembly.Location);
            _entry = tests.GetType(typeof(SecondClientEntry).FullName, true);
        }

        public object Call(string method, params object[] arguments)
        {
            try
            {
                return _entry.GetMethod(method).Invoke(null, arguments);
            }
            catch (TargetInvocationException e)
            {
                throw new InvalidOperationException("The second client failed in " + method + ": " + e.InnerException.Message, e.InnerException);
            }
        }

        private class OwnContext : AssemblyLoadContext
        {
            public OwnContext() : base("second-client")
            {
            }

            protected override Assembly Load(AssemblyName name)
            {
                if (name.Name == "Assembly-CSharp" || name.Name == "Stubs" || name.Name == "Tests")
                {
                    return LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
                }
                return null;
            }
        }
    }

    // Runs inside the second client's load context: the start, the login and the menu's matchmaking, as the
    // program joins them.
    public static class SecondClientEntry
    {
        private static readonly List<string> _received = new List<string>();
        private static MatchmakingClient _client;
        private static bool _ready;

        public static void Boot(string mail, string password)
        {
            if (!BootScene.Build().Run(GameTest.Timeout, null))
            {
                throw new InvalidOperationException("the start failed");
            }
            if (mail == null)
            {
                return;
            }
            NodeProfileEventArgs result = null;
            Menu.ClientProfileSession.RequestProfileCommand(new LoginProfileCommand { MailAddress = mail, Password = password }, delegate (object sender, NodeProfileEventArgs e) { result = e; });
            if (!BootScene.StepUntil(delegate { return result != null; }, GameTest.Timeout) || !result.success)
            {
                throw new InvalidOperationException("the login failed");
            }
        }

        public static string ProfileId()
        {
            return Menu.ClientProfileSession.Profile.id;
        }

        public static void StartMatchmaking(string gameMode)
        {
            _client = OnlineMatchTests.StartMatchmaking((GameMode)Enum.Parse(typeof(GameMode), gameMode), delegate { }, delegate
            {
                _ready = true;
                NetworkGatewayManager.Default.OnRecieveInfos += delegate (GameCommand command) { _received.Add(command.GetType().Name + ":" + command.Id); };
            });
        }

        // The match's referee (a server of the game) on the match the backend made: its own gateway on the match.
        public static void StartReferee(string storageKey, string playerIdA, string playerIdB, string refereeId, string refereeToken)
        {
            NodeSession session = NodeSessionManager.Default;
            session.CurrentPlayerId = refereeId;
            session.PlayerIdA = playerIdA;
            session.PlayerIdB = playerIdB;
            session.RefereeId = refereeId;
            session.StorageKey = storageKey;
            NetworkGatewayManager.CreateDefaultGateway();
            ((NodeNetworkGateway)NetworkGatewayManager.Default).PlayerToken = refereeToken;
            NetworkGatewayManager.Default.Init();
        }

        // Sends a command of the type named from the referee to player A; its "Type:Id".
        public static string SendFromServer(string commandType)
        {
            GameCommand command = (GameCommand)Activator.CreateInstance(typeof(GameCommand).Assembly.GetType(commandType, true));
            command.Sender = ActorType.Server;
            command.Receiver = ActorType.Player1;
            NetworkGatewayManager.Default.Send(command);
            return command.GetType().Name + ":" + command.Id;
        }

        public static bool IsReady()
        {
            return _ready;
        }

        public static void Step()
        {
            BootScene.StepFrame();
        }

        // Sends a command of the type named from this player (B) to the other; its "Type:Id".
        public static string Send(string commandType)
        {
            GameCommand command = (GameCommand)Activator.CreateInstance(typeof(GameCommand).Assembly.GetType(commandType, true));
            command.Sender = ActorType.Player2;
            command.Receiver = ActorType.Player1;
            NetworkGatewayManager.Default.Send(command);
            return command.GetType().Name + ":" + command.Id;
        }

        public static string[] Received()
        {
            return _received.ToArray();
        }

        public static void End()
        {
            if (_client != null)
            {
                OnlineMatchTests.EndMatch(_client);
            }
            else if (NetworkGatewayManager.Default != null)
            {
                NetworkGatewayManager.Default.Terminate();
                NetworkGatewayManager.DestroyDefaultGateway();
            }
            EngineLoop.Reset();
        }
    }
}
