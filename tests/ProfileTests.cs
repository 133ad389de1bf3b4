using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.Crafting;
using Assets.Scripts.DataHolders;
using Assets.Scripts.Filters;
using Assets.Scripts.Mono.Menus;
using Assets.Scripts.NetworkClasses;
using Backend;
using Newtonsoft.Json.Linq;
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

        [Fact]
        public void ADeckCreatedRenamedAndDeletedShowsEachTimeInTheReloadedProfile()
        {
            StartAndLogIn();
            DeckHolder deck = new DeckHolder { Class = CharacterClassType.Knight, DeckType = DeckType.Custom, Name = "First" };

            SendAndSucceed(new CreateDeckProfileCommand { Deck = deck });
            Reload();
            Assert.Equal("First", Session.FindDeck(deck.Id).Name);

            DeckHolder stored = Session.FindDeck(deck.Id);
            stored.Name = "Renamed";
            SendAndSucceed(new ModifyDeckProfileCommand { Deck = stored });
            Reload();
            Assert.Equal("Renamed", Session.FindDeck(deck.Id).Name);
            Assert.Equal(CharacterClassType.Knight, Session.FindDeck(deck.Id).Class);

            SendAndSucceed(new DeleteDeckProfileCommand { DeckId = deck.Id });
            Reload();
            Assert.Null(Session.FindDeck(deck.Id));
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

        [Fact]
        public void TheCollectionIsBrowsedAndFilteredAsTheCollectionScreenDoes()
        {
            string mail = StartAndLogIn();
            int ownedBefore = Session.CardsCollection.AllCards.Count();
            List<CardHolder> warriorCards = Globals.CardsDatabase.Cards.Where(delegate (CardHolder c) { return c.Released && c.Class == CharacterClassType.Knight && Session.CardsCollection.GetCardQuantity(c.DatabaseId) == 0; }).Take(2).ToList();
            CardHolder first = warriorCards[0];
            CardHolder second = warriorCards[1];
            GiveSecuredData(mail, delegate (JObject sec) { sec["cards"] = CardsJson(first.DatabaseId, "Regular", 2, second.DatabaseId, "Foil", 1); });

            CardsCollection owned = Session.CardsCollection;
            Assert.Equal(2, owned.GetCardQuantity(first.DatabaseId, CardAlternateRarity.Regular));
            Assert.Equal(1, owned.GetCardQuantity(second.DatabaseId, CardAlternateRarity.Foil));
            Assert.Equal(ownedBefore + 3, owned.AllCards.Count());

            CardFilter filter = new CardFilter();
            filter.SetCharacterClass(CharacterClassType.Knight);
            filter.SetClassCardsOnly(true);
            filter.SetFilterByType(first.Type, true);
            List<int> shown = owned.AllUniqueCards.Select(delegate (CollectedCard c) { return c.Infos; }).Where(filter.Filter).Select(delegate (CardHolder c) { return c.DatabaseId; }).Distinct().ToList();
            Assert.Contains(first.DatabaseId, shown);
            Assert.Equal(second.Type == first.Type, shown.Contains(second.DatabaseId));

            filter.ClearFilter();
            filter.SetFilterByName("no card is named like this");
            Assert.DoesNotContain(owned.AllUniqueCards, delegate (CollectedCard c) { return filter.Filter(c.Infos); });
        }

        [Fact]
        public void CraftingACardThePlayerCanAffordCostsItsRarityValueAndAddsACopy()
        {
            string mail = StartAndLogIn();
            CardHolder card = Globals.CardsDatabase.Cards.First(delegate (CardHolder c) { return c.Released && c.IsCreable && Globals.CraftDatabase.GetCraftCreationCost(c.Rarity) > 0; });
            int cost = CraftValue("_craftCreationCosts", card.Rarity);
            GiveSecuredData(mail, delegate (JObject sec) { sec["craftCurrency"] = cost; });
            Crafter crafter = new Crafter(Session.Profile);

            Assert.Equal(cost, crafter.GetCraftCreationCost(card, false));
            Assert.Equal(ECraftValidity.Valid, crafter.GetCardCreationValidity(card, false));
            NodeProfileEventArgs result = null;
            crafter.CreateCard(card, false, delegate (object s, NodeProfileEventArgs e) { result = e; });
            Assert.True(StepUntil(delegate { return result != null; }));

            Assert.True(result.success, result.errorMessage);
            Assert.Equal(1, Session.CardsCollection.GetCardQuantity(card.DatabaseId, CardAlternateRarity.Regular));
            Assert.Equal(0, Session.Profile.CraftCurrency);
        }

        [Fact]
        public void CraftingIsRefusedWithTheMatchingValidity()
        {
            string mail = StartAndLogIn();
            CardHolder card = Globals.CardsDatabase.Cards.First(delegate (CardHolder c) { return c.Released && c.IsCreable && Globals.CraftDatabase.GetCraftCreationCost(c.Rarity) > 0; });
            int cost = CraftValue("_craftCreationCosts", card.Rarity);
            Crafter crafter = new Crafter(Session.Profile);

            GiveSecuredData(mail, delegate (JObject sec) { sec["craftCurrency"] = cost - 1; });
            Assert.Equal(ECraftValidity.NotEnoughCraftCurrency, crafter.GetCardCreationValidity(card, false));
            Assert.Equal(ECraftValidity.UnownedCard, crafter.GetCardDestructionValidity(card, false));

            GiveSecuredData(mail, delegate (JObject sec) { sec["craftCurrency"] = cost * 10; sec["cards"] = CardsJson(card.DatabaseId, "Regular", 2); });
            crafter = new Crafter(Session.Profile);
            Assert.Equal(ECraftValidity.AlreadyOwnTwoCopies, crafter.GetCardCreationValidity(card, false));
            Assert.Equal(ECraftValidity.Valid, crafter.GetCardCreationValidity(card, true));

            CardHolder newbie = Globals.CardsDatabase.Cards.FirstOrDefault(delegate (CardHolder c) { return c.Released && !c.IsCreable; });
            if (newbie != null)
            {
                Assert.Equal(ECraftValidity.NewbieCard, crafter.GetCardCreationValidity(newbie, false));
            }
        }

        [Fact]
        public void DestroyingACardGivesTheRewardOfItsRarity()
        {
            string mail = StartAndLogIn();
            CardHolder card = Globals.CardsDatabase.Cards.First(delegate (CardHolder c) { return c.Released && c.Class == CharacterClassType.Knight && c.IsDestroyable && Globals.CraftDatabase.GetCraftDestructionReward(c.Rarity) > 0; });
            int reward = CraftValue("_craftDestructionRewards", card.Rarity);
            GiveSecuredData(mail, delegate (JObject sec) { sec["craftCurrency"] = 0; sec["cards"] = CardsJson(card.DatabaseId, "Regular", 1); });
            DeckHolder deck = new DeckHolder { Class = CharacterClassType.Knight, DeckType = DeckType.Custom, Name = "Uses it" };
            deck.AddCard(card.DatabaseId, CardAlternateRarity.Regular);
            SendAndSucceed(new CreateDeckProfileCommand { Deck = deck });
            Crafter crafter = new Crafter(Session.Profile);
            Assert.Equal(ECraftValidity.Valid, crafter.GetCardDestructionValidity(card, false));
            Assert.Equal(reward, crafter.GetCraftDestructionReward(card, false));
            // the last copy is in a deck: the screen asks to confirm that the deck becomes invalid
            Assert.False(Session.HasEnoughCardsForPlayerDecks(card.DatabaseId, CardAlternateRarity.Regular, 0));
            NodeProfileEventArgs result = null;
            crafter.DestroyCard(card, false, delegate (object s, NodeProfileEventArgs e) { result = e; });
            Assert.True(StepUntil(delegate { return result != null; }));

            Assert.True(result.success, result.errorMessage);
            Assert.Equal(reward, Session.Profile.CraftCurrency);
            Assert.Equal(0, Session.CardsCollection.GetCardQuantity(card.DatabaseId));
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

        private static int CraftValue(string table, CardRarity rarity)
        {
            JObject craft = JObject.Parse(File.ReadAllText(Path.Combine(ServedDataFolder, "craft.json")));
            return (int)craft[table]["_craftValues"][(int)rarity];
        }
    }
}
