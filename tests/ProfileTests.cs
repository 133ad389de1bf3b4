using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.DataHolders;
using Assets.Scripts.Mono.Menus;
using Assets.Scripts.Mono.Menus.Components;
using Assets.Scripts.Mono.Menus.LeftColumns;
using Assets.Scripts.Mono.Menus.Modules;
using Assets.Scripts.Mono.Menus.Popups;
using Assets.Scripts.Mono.Menus.RightBodies;
using Assets.Scripts.NetworkClasses;
using Backend;
using Boot;
using Newtonsoft.Json.Linq;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    // A started game (the boot flow run), with the profile session that NetworkInitializer made, and the player's
    // requests as the screens send them (ProfileSession.RequestProfileCommand), stepped until their answer.
    public abstract class ProfileTest : GameTest
    {
        protected const string Password = "rabbid-pw";

        public override void Dispose()
        {
            AutoLogin.DeleteCredentials();
            base.Dispose();
        }

        protected static ProfileSession Session
        {
            get { return Menu.ClientProfileSession; }
        }

        // An account the sign-in stand-in knows (a new one each time: the backend lives for the whole run).
        protected static string NewAccount()
        {
            string mail = "p" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@test.local";
            Backend.AddAccount(mail, Password);
            return mail;
        }

        protected static NodeProfileEventArgs Send(ProfileCommand command)
        {
            NodeProfileEventArgs result = null;
            Session.RequestProfileCommand(command, delegate (object sender, NodeProfileEventArgs e) { result = e; });
            Assert.True(StepUntil(delegate { return result != null; }), "no answer to " + command.GetType().Name);
            return result;
        }

        protected static NodeProfileEventArgs SendAndSucceed(ProfileCommand command)
        {
            NodeProfileEventArgs result = Send(command);
            Assert.True(result.success, command.GetType().Name + " failed: " + result.errorCode + " " + result.errorMessage);
            return result;
        }

        protected static string StartAndLogIn()
        {
            RunBootFlow();
            string mail = NewAccount();
            SendAndSucceed(new LoginProfileCommand { MailAddress = mail, Password = Password });
            return mail;
        }

        protected static void Reload()
        {
            SendAndSucceed(new LoadProfileCommand());
        }

        // The secured data the backend keeps for the player, changed as a test needs it (what the real backend's
        // rules would have given the player), then reloaded.
        protected static void GiveSecuredData(string mail, Action<JObject> change)
        {
            JObject document = JObject.Parse(Backend.GetProfileDocument(mail));
            JObject sec = (JObject)document["sec"];
            change(sec);
            Backend.SetSecuredData(mail, sec.ToString());
            Reload();
        }

        protected static JObject CardsJson(params object[] idRarityCount)
        {
            JArray cards = new JArray();
            for (int i = 0; i < idRarityCount.Length; i += 3)
            {
                JObject card = new JObject();
                card["_cardId"] = (int)idRarityCount[i];
                card["_rarity"] = idRarityCount[i + 1].ToString();
                card["_count"] = (int)idRarityCount[i + 2];
                card["_isNew"] = false;
                cards.Add(card);
            }
            JObject collection = new JObject();
            collection["_cards"] = cards;
            return collection;
        }

        // The tasks of a type the backend received from the logged-in player.
        protected static List<JObject> Tasks(string shortType)
        {
            string profileId = Session.UserId;
            return Backend.ReceivedTasks
                .Where(delegate (BackendReceivedTask t) { return t.ProfileId == profileId && t.TaskType.EndsWith("." + shortType, StringComparison.Ordinal); })
                .Select(delegate (BackendReceivedTask t) { return JObject.Parse(t.Json); })
                .ToList();
        }
    }

    public class ProfileTests : ProfileTest
    {
        [Fact]
        public void ALoginWithAnAccountLoadsTheProfile()
        {
            string mail = StartAndLogIn();

            Assert.True(Session.LoggedIn);
            Assert.Equal(mail.Substring(0, mail.IndexOf('@')), Session.Username);
            Assert.Equal(Backend.GetProfileInfo(mail).Id, Session.UserId);
            Assert.NotNull(Session.DecksCollection);
            Assert.NotNull(Session.CardsCollection);
            Assert.True(Backend.GetProfileInfo(mail).Initialized, "the new profile was not initialised by the client's init task");
        }

        [Fact]
        public void AWrongPasswordGivesTheUbisoftServicesErrorAndNoSession()
        {
            RunBootFlow();
            string mail = NewAccount();

            NodeProfileEventArgs result = Send(new LoginProfileCommand { MailAddress = mail, Password = "wrong" });

            Assert.False(result.success);
            Assert.Equal((int)NOSEC.UBISERVICES_GENERIC_FAILURE, result.errorCode);
            Assert.Equal("Invalid credentials.", result.errorMessage);
            Assert.False(Session.LoggedIn);
            Assert.Null(Backend.GetProfileInfo(mail));
        }

        [Fact]
        public void TheCredentialsSavedAtLoginLogInAgainWithoutTypingThem()
        {
            string mail = StartAndLogIn();
            ResetEngine();

            RunBootFlow();
            LoginInfos saved = AutoLogin.GetAutoLoginData();
            Assert.NotNull(saved);
            Assert.Equal(mail, saved.MailAddress);
            SendAndSucceed(new LoginProfileCommand { MailAddress = saved.MailAddress, Password = saved.Password });

            Assert.True(Session.LoggedIn);
            Assert.Equal(Backend.GetProfileInfo(mail).Id, Session.UserId);
        }

        [Fact]
        public void LogoutEndsTheSession()
        {
            string mail = StartAndLogIn();

            SendAndSucceed(new LogoutProfileCommand());

            Assert.False(Session.LoggedIn);
            Assert.False(Backend.GetProfileInfo(mail).LoggedIn);
            Assert.True(StepUntil(delegate { return Backend.RequestLog.Contains("DELETE /v2/profiles/sessions"); }));
        }

        [Fact]
        public void ANicknameChangeShowsAfterReload()
        {
            string mail = StartAndLogIn();

            SendAndSucceed(new ChangeUsernameProfileCommand { Username = "LapinRigolo12" });
            Reload();

            Assert.Equal("LapinRigolo12", Session.Username);
            Assert.Equal("LapinRigolo12", Backend.GetProfileInfo(mail).Username);
        }

        [Fact]
        public void ATooLongNicknameIsRefusedAndTheOldOneStays()
        {
            StartAndLogIn();
            string before = Session.Username;

            NodeProfileEventArgs result = Send(new ChangeUsernameProfileCommand { Username = "ABCDEFGHIJKLMNOP" });
            Reload();

            Assert.False(result.success);
            Assert.Equal((int)NOSEC.USERNAME_TOO_LONG, result.errorCode);
            Assert.Equal(before, Session.Username);
        }

        // The deck builder as a player uses it from the main menu: the class's new deck button creates a deck and opens
        // it, Back leaves it (saving it, as a new deck is marked changed); the class selector shows one button for each
        // of the class's decks, however often the class is left and chosen again; a tap on the saved deck's button opens
        // it again, its information's rename button and the name typed in the prompt rename it; reopened from the
        // reloaded profile and left untouched, it is not sent again; reopened, it gets two copies of a card by double taps
        // (a few frames apart) on the collection's card and another card dragged in; a tap on a line zooms its card, a
        // double tap takes one copy out, a line dragged out of the deck goes; its delete button (confirmed) deletes it;
        // each change shows in the reloaded profile.
        [Fact]
        public void ADeckCreatedRenamedAndDeletedShowsEachTimeInTheReloadedProfile()
        {
            RunBootFlow();
            MenuUIManager menu = MenuScene.Build();
            MenuScene.LogIn(menu, "k" + Guid.NewGuid().ToString("N").Substring(0, 8));
            CardCollectionClassSelectorColumn classes = (CardCollectionClassSelectorColumn)MatchScene.GetField(menu, "_cardCollectionClassSelectorColumn");
            DeckBuilderColumn builder = (DeckBuilderColumn)MatchScene.GetField(menu, "_deckBuilderColumn");
            DeckInformationBody information = (DeckInformationBody)MatchScene.GetField(menu, "_deckInformationBody");
            MenuHeader header = ((MenuSkeleton)MatchScene.GetField(menu, "_menuSkeleton")).Header;

            Assert.Empty(MenuScene.Logged(delegate
            {
                ((MainMenuColumn)MatchScene.GetField(menu, "_mainMenuColumn")).DeckbuilderButtonClickedEvent.Invoke();
                Assert.True(StepUntil(delegate { return classes.gameObject.activeSelf; }), "no collection");
                classes.GetClassButton(CharacterClassType.Ninja).Btn.onClick.Invoke();
                Assert.Single(classes.GetActiveDeckSelector().Buttons);
                classes.NewDeckButton.onClick.Invoke();
                Assert.True(StepUntil(delegate { return builder.gameObject.activeSelf && builder.Deck != null; }), "the new deck was not opened");
                DeckHolder deck = builder.Deck;
                header.BackButtonClickedEvent.Invoke();
                Assert.True(StepUntil(delegate { return classes.gameObject.activeSelf; }), "the deck builder was not left");
                for (int i = 0; i < 2; i++)
                {
                    classes.GetClassButton(CharacterClassType.None).Btn.onClick.Invoke();
                    classes.GetClassButton(CharacterClassType.Ninja).Btn.onClick.Invoke();
                    Assert.Equal(2, classes.GetActiveDeckSelector().Buttons.Count);
                }
                BasicMenuButton saved = classes.GetActiveDeckSelector().Buttons.Single(delegate (BasicMenuButton b) { return b.GetComponentInChildren<TMPro.TextMeshProUGUI>().text == deck.DisplayedName; });
                saved.Btn.onClick.Invoke();
                Assert.True(builder.gameObject.activeSelf);
                Assert.Equal(deck.Id, builder.Deck.Id);
                Tap(builder, "_viewDeckInfoButton");
                Assert.True(information.gameObject.activeSelf);
                information.RenameDeckButtonClickedEvent.Invoke();
                PromptTextPopup prompt = (PromptTextPopup)MatchScene.GetField(menu, "_promptTextPopup");
                ((UnityEngine.UI.InputField)MatchScene.GetField(prompt, "_inputField")).text = "Renamed";
                ((UnityEngine.UI.Button)MatchScene.GetField(prompt, "_confirmButton")).onClick.Invoke();
                Assert.True(StepUntil(delegate { return Tasks("ModifyDeckProfileTask").Count == 2; }), "no rename");
                Reload();
                Assert.Equal("Renamed", Session.FindDeck(deck.Id).Name);
                Assert.Equal(CharacterClassType.Ninja, Session.FindDeck(deck.Id).Class);
                header.BackButtonClickedEvent.Invoke();
                header.BackButtonClickedEvent.Invoke();
                Assert.True(StepUntil(delegate { return classes.gameObject.activeSelf; }), "the renamed deck was not left");
                Func<BasicMenuButton, bool> renamed = delegate (BasicMenuButton b) { return b.GetComponentInChildren<TMPro.TextMeshProUGUI>().text == "Renamed"; };
                classes.GetActiveDeckSelector().Buttons.Single(renamed).Btn.onClick.Invoke();
                Assert.True(builder.gameObject.activeSelf);
                header.BackButtonClickedEvent.Invoke();
                Assert.True(StepUntil(delegate { return classes.gameObject.activeSelf; }), "the untouched deck was not left");
                Assert.Equal(2, Tasks("ModifyDeckProfileTask").Count);
                classes.GetActiveDeckSelector().Buttons.Single(renamed).Btn.onClick.Invoke();
                CollectionOverviewBody body = (CollectionOverviewBody)MatchScene.GetField(menu, "_currentCollectionOverviewBody");
                CardZoomModule zoom = (CardZoomModule)MatchScene.GetField(menu, "_cardZoomModule");
                UnityEngine.Vector2 deckColumn = builder.ScrollRectTransform.position;
                UnityEngine.Vector2 collection = body.ScrollRectTransform.position;
                List<int> owned = Shown(menu).Where(delegate (int id) { return Session.CardsCollection.GetCardQuantity(id) >= 2; }).Take(2).ToList();
                for (int i = 0; i < 2; i++)
                {
                    PointerInput.Tap(body.GetCard(Shown(menu).IndexOf(owned[0])).gameObject);
                    StepAFewFrames();
                    PointerInput.Tap(body.GetCard(Shown(menu).IndexOf(owned[0])).gameObject);
                }
                PointerInput.Drag(body.GetCard(Shown(menu).IndexOf(owned[1])).gameObject, collection, deckColumn);
                zoom.Overlay.onClick.Invoke();
                Dictionary<int, MiniCardLabel> lines = (Dictionary<int, MiniCardLabel>)MatchScene.GetField(builder, "_miniCardLabels");
                Assert.Equal("x2", ((TMPro.TextMeshProUGUI)MatchScene.GetField(lines[owned[0]], "_cardNumberText")).text);
                PointerInput.Tap(lines[owned[0]].gameObject);
                Assert.True(zoom.IsOpened);
                Assert.Equal(owned[0], zoom.SelectedCardId);
                StepAFewFrames();
                PointerInput.Tap(lines[owned[0]].gameObject);
                Assert.Equal("x1", ((TMPro.TextMeshProUGUI)MatchScene.GetField(lines[owned[0]], "_cardNumberText")).text);
                PointerInput.Drag(lines[owned[1]].gameObject, deckColumn, collection);
                Assert.False(lines.ContainsKey(owned[1]));
                header.BackButtonClickedEvent.Invoke();
                Assert.True(StepUntil(delegate { return Tasks("ModifyDeckProfileTask").Count == 3 && classes.gameObject.activeSelf; }), "the changed deck was not saved");
                Reload();
                Assert.Equal(1, Session.FindDeck(deck.Id).Cards.GetCardQuantity(owned[0]));
                Assert.Equal(1, Session.FindDeck(deck.Id).Cards.Count());
                classes.GetActiveDeckSelector().Buttons.Single(renamed).Btn.onClick.Invoke();
                Tap(builder, "_viewDeckInfoButton");
                information.DeleteDeckButtonClickedEvent.Invoke();
                UnityEngine.Object.FindObjectOfType<Assets.Scripts.Mono.Common.GenericPopup>().ConfirmButton.onClick.Invoke();
                Assert.True(StepUntil(delegate { return classes.gameObject.activeSelf; }), "the deleted deck was not left");
                Reload();
                Assert.Null(Session.FindDeck(deck.Id));
                Assert.Single(classes.GetActiveDeckSelector().Buttons);
            }));
        }

        [Fact]
        public void AnInvalidDeckIsRefusedByTheClientBeforeAnyRequest()
        {
            StartAndLogIn();
            int tasksBefore = Backend.ReceivedTasks.Count;
            CardHolder unowned = Globals.CardsDatabase.Cards.First(delegate (CardHolder c) { return c.Released && c.Class == CharacterClassType.Knight && Session.CardsCollection.GetCardQuantity(c.DatabaseId) == 0; });
            DeckHolder deck = new DeckHolder { Class = CharacterClassType.Knight, DeckType = DeckType.Custom, Name = "Cheat" };

            // the deck builder adds a card only where the validity does not stop the storage
            DeckValidity addition = deck.CheckCardAdditionValidityBasedOnProfile(unowned.DatabaseId, CardAlternateRarity.Regular, Session.CardsCollection);
            Assert.Equal(DeckValidity.NotEnoughInCardsCollection, addition);
            Assert.True(deck.ShouldDeckValidityInterruptDeckStorage(addition));

            DeckHolder basic = new DeckHolder { Class = CharacterClassType.Knight, DeckType = DeckType.Basic, Name = "Basic" };
            Assert.Throws<Exception>(delegate { Session.RequestProfileCommand(new CreateDeckProfileCommand { Deck = basic }, null); });

            Assert.Equal(tasksBefore, Backend.ReceivedTasks.Count);
        }

        [Fact]
        public void TheLastUsedDeckOfEachClassIsKeptInTheProfile()
        {
            string mail = StartAndLogIn();
            DeckHolder warrior = new DeckHolder { Class = CharacterClassType.Knight, DeckType = DeckType.Custom, Name = "W" };
            DeckHolder other = new DeckHolder { Class = CharacterClassType.Wizard, DeckType = DeckType.Custom, Name = "Z" };
            SendAndSucceed(new CreateDeckProfileCommand { Deck = warrior });
            SendAndSucceed(new CreateDeckProfileCommand { Deck = other });

            Session.SetLastUsedDeck(warrior.Id, CharacterClassType.Knight);
            Session.SetLastUsedDeck(other.Id, CharacterClassType.Wizard);
            Assert.True(StepUntil(delegate { return Backend.GetProfileDocument(mail).Contains(other.Id.ToString()); }));
            Reload();

            Assert.Equal(other.Id, Session.LastUsedDeck.Id);
            Assert.Equal(warrior.Id, Session.GetLastUsedDeckFor(CharacterClassType.Knight).Id);
            Assert.Equal(other.Id, Session.GetLastUsedDeckFor(CharacterClassType.Wizard).Id);
        }

        [Fact]
        public void TheDefaultDecksAreInEveryProfileAndCannotBeChanged()
        {
            StartAndLogIn();

            List<DeckHolder> basics = Session.DecksCollection.Where(delegate (DeckHolder d) { return d.DeckType == DeckType.Basic; }).ToList();
            Assert.NotEmpty(basics);
            Assert.Throws<Exception>(delegate { Session.RequestProfileCommand(new ModifyDeckProfileCommand { Deck = basics[0] }, null); });
        }

        // The collection as the player browses it from the main menu: the neutral (None) class button shows the neutral
        // cards the player owns, one as a pack gives it; the filter column's mana switch of its cost keeps only the cards
        // of that cost, and off again, all; the card tapped shows its zoom, whose destroy button (confirmed) destroys it
        // and create button crafts it again.
        [Fact]
        public void TheCollectionScreenShowsFiltersDestroysAndCraftsANeutralCard()
        {
            RunBootFlow();
            MenuUIManager menu = MenuScene.Build();
            string account = "c" + Guid.NewGuid().ToString("N").Substring(0, 8);
            MenuScene.LogIn(menu, account);
            CardHolder packed = Globals.CardsDatabase.Cards.First(delegate (CardHolder c) { return c.Released && c.IsOpenableInPack && c.Class == CharacterClassType.None && c.IsCreable && c.IsDestroyable && Globals.CraftDatabase.GetCraftCreationCost(c.Rarity) > 0; });
            CardHolder other = Globals.CardsDatabase.Cards.First(delegate (CardHolder c) { return c.Released && c.Class == CharacterClassType.None && c.ManaCost != packed.ManaCost; });
            GiveSecuredData(account, delegate (JObject sec) { sec["cards"] = CardsJson(packed.DatabaseId, "Regular", 1, other.DatabaseId, "Regular", 2); sec["craftCurrency"] = CraftValue("_craftCreationCosts", packed.Rarity); });
            CardCollectionClassSelectorColumn classes = (CardCollectionClassSelectorColumn)MatchScene.GetField(menu, "_cardCollectionClassSelectorColumn");
            MenuHeader header = ((MenuSkeleton)MatchScene.GetField(menu, "_menuSkeleton")).Header;
            CardZoomModule zoom = (CardZoomModule)MatchScene.GetField(menu, "_cardZoomModule");
            SwitchButton mana = ((SwitchButton[])MatchScene.GetField(MatchScene.GetField(menu, "_filterSelectorColumn"), "_manaButtons"))[packed.ManaCost];

            Assert.Empty(MenuScene.Logged(delegate
            {
                ((MainMenuColumn)MatchScene.GetField(menu, "_mainMenuColumn")).DeckbuilderButtonClickedEvent.Invoke();
                Assert.True(StepUntil(delegate { return classes.gameObject.activeSelf; }), "no collection");
                classes.GetClassButton(CharacterClassType.None).Btn.onClick.Invoke();
                Assert.True(StepUntil(delegate { return Shown(menu).Contains(packed.DatabaseId) && Shown(menu).Contains(other.DatabaseId); }), "the neutral cards were not shown");
                List<int> neutral = Shown(menu);
                Assert.All(neutral, delegate (int id) { Assert.Equal(CharacterClassType.None, Globals.CardsDatabase.FindCard(id).Class); });
                Tap(header, "_filterButton");
                Tap(mana, null);
                Assert.Contains(packed.DatabaseId, Shown(menu));
                Assert.DoesNotContain(other.DatabaseId, Shown(menu));
                Assert.All(Shown(menu), delegate (int id) { Assert.Equal(packed.ManaCost, Globals.CardsDatabase.FindCard(id).ManaCost); });
                Tap(mana, null);
                Assert.Equal(neutral, Shown(menu));
                CollectionOverviewBody body = (CollectionOverviewBody)MatchScene.GetField(menu, "_currentCollectionOverviewBody");
                PointerInput.Tap(body.GetCard(neutral.IndexOf(packed.DatabaseId)).gameObject);
                Assert.True(zoom.IsOpened);
                zoom.DestroyCardButton.onClick.Invoke();
                UnityEngine.Object.FindObjectOfType<Assets.Scripts.Mono.Common.GenericPopup>().ConfirmButton.onClick.Invoke();
                Assert.True(StepUntil(delegate { return Session.CardsCollection.GetCardQuantity(packed.DatabaseId) == 0; }), "the card was not destroyed");
                zoom.CreateCardButtonClickedEvent.Invoke();
                Assert.True(StepUntil(delegate { return Session.CardsCollection.GetCardQuantity(packed.DatabaseId) == 1; }), "the card was not crafted");
            }));
        }

        // The card zoom crafts on the profile of the player logged in: one player destroys and crafts a neutral card,
        // closes the zoom and logs out with the settings' Uplay switch; another logs in, whose craft with too little moon
        // slime is refused with its message and sends nothing, whose destroy gives the rarity's reward and craft then
        // costs the rarity's value.
        [Fact]
        public void AfterALogoutAndAnotherLoginTheCardZoomCraftsOnTheNewPlayersProfile()
        {
            RunBootFlow();
            MenuUIManager menu = MenuScene.Build();
            CardHolder card = Globals.CardsDatabase.Cards.First(delegate (CardHolder c) { return c.Released && c.Class == CharacterClassType.None && c.IsCreable && c.IsDestroyable && Globals.CraftDatabase.GetCraftCreationCost(c.Rarity) > Globals.CraftDatabase.GetCraftDestructionReward(c.Rarity); });
            int cost = CraftValue("_craftCreationCosts", card.Rarity);
            int reward = CraftValue("_craftDestructionRewards", card.Rarity);
            string first = "c" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string second = "d" + Guid.NewGuid().ToString("N").Substring(0, 8);
            SettingsBody settings = (SettingsBody)MatchScene.GetField(menu, "_settingsBody");
            MenuScene.LogIn(menu, first);
            GiveSecuredData(first, delegate (JObject sec) { sec["cards"] = CardsJson(card.DatabaseId, "Regular", 1); sec["craftCurrency"] = cost; });

            Assert.Empty(MenuScene.Logged(delegate
            {
                CardZoomModule zoom = Zoom(menu, card.DatabaseId);
                Craft(zoom, zoom.DestroyCardButtonClickedEvent, card.DatabaseId, 0);
                Craft(zoom, zoom.CreateCardButtonClickedEvent, card.DatabaseId, 1);
                Assert.Equal(reward, Session.Profile.CraftCurrency);
                zoom.OverlayClickedEvent.Invoke();
                ((MenuSkeleton)MatchScene.GetField(menu, "_menuSkeleton")).Header.BackButtonClickedEvent.Invoke();
                ((MainMenuColumn)MatchScene.GetField(menu, "_mainMenuColumn")).SettingsButtonClickedEvent.Invoke();
                ((UnityEngine.UI.Button)MatchScene.GetField(settings.UplayConnectionSwitch, "_onButton")).onClick.Invoke();
                UnityEngine.Object.FindObjectOfType<Assets.Scripts.Mono.Common.GenericPopup>().ConfirmButton.onClick.Invoke();
                Assert.True(StepUntil(delegate { return !Session.LoggedIn && ((LoginPanel)MatchScene.GetField(menu, "_loginPanel")).gameObject.activeSelf; }), "no logout");
                MenuScene.LogIn(menu, second);
                GiveSecuredData(second, delegate (JObject sec) { sec["cards"] = CardsJson(card.DatabaseId, "Regular", 1); sec["craftCurrency"] = cost - reward; });
                zoom = Zoom(menu, card.DatabaseId);
                zoom.CreateCardButtonClickedEvent.Invoke();
                Assert.Equal("Not enough moon slime.", ((TMPro.TextMeshProUGUI)MatchScene.GetField(MatchScene.GetField(zoom, "_feedbackPanel"), "_messageText")).text);
                Craft(zoom, zoom.DestroyCardButtonClickedEvent, card.DatabaseId, 0);
                Assert.Equal(cost, Session.Profile.CraftCurrency);
                Assert.Empty(Tasks("CreateCardProfileTask"));
                Craft(zoom, zoom.CreateCardButtonClickedEvent, card.DatabaseId, 1);
                Assert.Equal(0, Session.Profile.CraftCurrency);
            }));
        }

        // A pack taken, five cards that packs hold added to the collection and given to the booster screen.
        [Fact]
        public void OpeningABoosterGivesThePackResultToTheBoosterScreen()
        {
            string mail = StartAndLogIn();
            GiveSecuredData(mail, delegate (JObject sec) { sec["boosterCount"] = 1; });
            int owned = Session.CardsCollection.Count();

            NodeProfileEventArgs result = SendAndSucceed(new OpenPackProfileCommand());

            // as BoosterOpeningPanel.PackOpeningCompletedHandler reads it
            OpenPackResult opened = (result as ProfileTaskCompleteEventArgs).output.data as OpenPackResult;
            Assert.Equal(5, opened.OpenedRegularCardsId.Count);
            Assert.All(opened.OpenedRegularCardsId, delegate (int id) { Assert.True(Globals.CardsDatabase.FindCard(id).IsOpenableInPack); });
            Assert.Equal(owned + 5, Session.CardsCollection.Count());
            Assert.Equal(0, Session.BoosterCount);
        }

        // A card's zoom as a player opens it from the main menu: the collection, the neutral class button, the card tapped.
        private static CardZoomModule Zoom(MenuUIManager menu, int cardId)
        {
            CardCollectionClassSelectorColumn classes = (CardCollectionClassSelectorColumn)MatchScene.GetField(menu, "_cardCollectionClassSelectorColumn");
            ((MainMenuColumn)MatchScene.GetField(menu, "_mainMenuColumn")).DeckbuilderButtonClickedEvent.Invoke();
            Assert.True(StepUntil(delegate { return classes.gameObject.activeSelf; }), "no collection");
            classes.GetClassButton(CharacterClassType.None).Btn.onClick.Invoke();
            Assert.True(StepUntil(delegate { return Shown(menu).Contains(cardId); }), "the card was not shown");
            CollectionOverviewBody body = (CollectionOverviewBody)MatchScene.GetField(menu, "_currentCollectionOverviewBody");
            PointerInput.Tap(body.GetCard(Shown(menu).IndexOf(cardId)).gameObject);
            CardZoomModule zoom = (CardZoomModule)MatchScene.GetField(menu, "_cardZoomModule");
            Assert.True(zoom.IsOpened);
            return zoom;
        }

        // The zoom's create or destroy button tapped (a destroy confirmed), stepped until the player owns that many
        // copies, and the popup that says so closed.
        private static void Craft(CardZoomModule zoom, UnityEngine.UI.Button.ButtonClickedEvent button, int cardId, int copies)
        {
            button.Invoke();
            if (copies == 0)
            {
                UnityEngine.Object.FindObjectOfType<Assets.Scripts.Mono.Common.GenericPopup>().ConfirmButton.onClick.Invoke();
            }
            Assert.True(StepUntil(delegate { return Session.CardsCollection.GetCardQuantity(cardId) == copies && UnityEngine.Object.FindObjectOfType<Assets.Scripts.Mono.Common.GenericPopup>() != null; }), "no craft");
            UnityEngine.Object.FindObjectOfType<Assets.Scripts.Mono.Common.GenericPopup>().ConfirmButton.onClick.Invoke();
        }

        // The ids of the cards the collection screen shows.
        private static List<int> Shown(MenuUIManager menu)
        {
            CollectionOverviewBody body = (CollectionOverviewBody)MatchScene.GetField(menu, "_currentCollectionOverviewBody");
            List<int> shown = new List<int>();
            for (int i = 0; i < (int)MatchScene.GetField(body, "_loadedCardsCount"); i++)
            {
                shown.Add(body.GetCard(i).CardId);
            }
            return shown;
        }

        // The time between a finger's two taps (0.1 s)
        private static void StepAFewFrames()
        {
            for (int i = 0; i < 3; i++)
            {
                BootScene.StepFrame();
            }
        }

        // A tap on a switch's shown button (the owner's switch field named, or the switch itself).
        private static void Tap(object owner, string switchField)
        {
            SwitchButton button = (SwitchButton)(switchField == null ? owner : MatchScene.GetField(owner, switchField));
            ((UnityEngine.UI.Button)MatchScene.GetField(button, button.IsOn ? "_onButton" : "_offButton")).onClick.Invoke();
        }

        private static int CraftValue(string table, CardRarity rarity)
        {
            JObject craft = JObject.Parse(File.ReadAllText(Path.Combine(ServedDataFolder, "craft.json")));
            return (int)craft[table]["_craftValues"][(int)rarity];
        }
    }
}
