using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts;
using Assets.Scripts.DataHolders;
using Assets.Scripts.Filters;
using Assets.Scripts.Localization;
using Assets.Scripts.NetworkClasses;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class DataTests : GameTest
    {
        private static readonly CharacterClassType[] PlayableClasses = new CharacterClassType[]
        {
            CharacterClassType.Knight, CharacterClassType.Wizard, CharacterClassType.Ninja, CharacterClassType.Hunter, CharacterClassType.Scientist
        };

        // The cards of a deck as a collection: what a player owning exactly this deck has.
        private static CardsCollection Owning(DeckHolder deck)
        {
            CardsCollection owned = new CardsCollection();
            foreach (CollectedCard card in deck.Cards.AllUniqueCards)
            {
                owned.AddCard(card.CardId, card.Count, card.Rarity);
            }
            return owned;
        }

        private static DeckHolder BasicDeck(CharacterClassType classType)
        {
            return DeckManager.Default.GetDeck(classType, DeckType.Basic);
        }

        private static DeckHolder CopyOf(DeckHolder deck)
        {
            DeckHolder copy = new DeckHolder { Class = deck.Class, DeckType = DeckType.Custom, Name = "copy" };
            foreach (CollectedCard card in deck.Cards.AllUniqueCards)
            {
                copy.Cards.AddCard(card.CardId, card.Count, card.Rarity);
            }
            return copy;
        }

        [Fact]
        public void TheDataLoaderStepLoadsEveryDatabaseFromTheDownloadedFiles()
        {
            RunBootFlow();

            JObject cardsFile = JObject.Parse(File.ReadAllText(Path.Combine(CachedDataFolder, "data.json")));
            List<int> ids = cardsFile["_cards"].Select(delegate (JToken c) { return (int)c["_databaseId"]; }).ToList();
            Assert.NotEmpty(ids);
            foreach (int id in ids)
            {
                Assert.Equal(id, Globals.CardsDatabase.FindCard(id).DatabaseId);
            }
            Assert.Equal(0, Globals.CardsDatabase.FindCard(0).DatabaseId);
            Assert.Equal(Strings.Get("UNKNOWN"), Globals.CardsDatabase.FindCard(0).Name);
            Assert.NotNull(Globals.TasksDatabase);
            Assert.NotNull(Globals.CraftDatabase);
            foreach (CharacterClassType classType in PlayableClasses)
            {
                Assert.True(Globals.CharacterClassesDatabase.GetCharacterClass(classType).Playable, classType + " is not playable");
                DeckHolder deck = BasicDeck(classType);
                Assert.NotNull(deck);
                Assert.Equal(20, deck.Cards.Count());
                Assert.Equal(DeckValidity.Valid, deck.ComputeValidityBasedOnProfile(Owning(deck)));
            }
        }

        [Fact]
        public void DeckValidityRefusesWhatBreaksTheDeckRules()
        {
            RunBootFlow();
            DeckHolder basic = BasicDeck(CharacterClassType.Knight);
            CardsCollection owned = Owning(basic);
            List<CardHolder> cards = Globals.CardsDatabase.Cards;
            CardHolder legendary = cards.First(delegate (CardHolder c) { return c.Class == CharacterClassType.Knight && c.Rarity == CardRarity.Legendary; });
            CardHolder otherClass = cards.First(delegate (CardHolder c) { return c.Class == CharacterClassType.Wizard; });
            int twiceInDeck = basic.Cards.AllUniqueCards.First(delegate (CollectedCard c) { return c.Count == 2; }).CardId;

            DeckHolder tooFew = CopyOf(basic);
            tooFew.RemoveCard(twiceInDeck, CardAlternateRarity.Regular);
            Assert.Equal(DeckValidity.NotEnoughCards, tooFew.ComputeValidityBasedOnProfile(owned));
            Assert.False(tooFew.ShouldDeckValidityInterruptDeckStorage(DeckValidity.NotEnoughCards));
            Assert.True(tooFew.ShouldDeckValidityInterruptDeckSelection(DeckValidity.NotEnoughCards));

            owned.AddCard(twiceInDeck, 1, CardAlternateRarity.Regular);
            Assert.Equal(DeckValidity.TooMuchOfTheSameCard, basic.CheckCardAdditionValidityBasedOnProfile(twiceInDeck, false, owned));
            tooFew.AddCard(legendary.DatabaseId, CardAlternateRarity.Regular);
            Assert.Equal(DeckValidity.NotEnoughInCardsCollection, tooFew.ComputeValidityBasedOnProfile(owned));
            owned.AddCard(legendary.DatabaseId, 2, CardAlternateRarity.Regular);
            Assert.Equal(DeckValidity.Valid, tooFew.ComputeValidityBasedOnProfile(owned));
            Assert.Equal(DeckValidity.TooMuchOfTheSameLegendary, tooFew.CheckCardAdditionValidityBasedOnProfile(legendary.DatabaseId, false, owned));

            DeckHolder full = CopyOf(basic);
            owned.AddCard(otherClass.DatabaseId, 1, CardAlternateRarity.Regular);
            Assert.Equal(DeckValidity.NotUsableByThisClass, full.CheckCardAdditionValidityBasedOnProfile(otherClass.DatabaseId, false, owned));
            Assert.Equal(DeckValidity.TooMuchCards, full.CheckCardAdditionValidityBasedOnProfile(legendary.DatabaseId, false, owned));
            full.AddCard(legendary.DatabaseId, CardAlternateRarity.Regular);
            Assert.Equal(DeckValidity.TooMuchCards, full.ComputeValidityBasedOnProfile(owned));
        }

        [Fact]
        public void StringsGiveTheTextOfAKeyFillItsPlaceholdersAndFallBackForAMissingKey()
        {
            RunBootFlow();
            JObject english = JObject.Parse(File.ReadAllText(Path.Combine(CachedDataFolder, "EnglishFinal.json")));

            Assert.Equal((string)english["SETTINGS_TITLE"], Strings.Get(StringID.SETTINGS_TITLE));
            Assert.Equal((string)english["CARD_1_NAME"], Globals.CardsDatabase.FindCard(1).Name);
            Assert.Equal(string.Format((string)english["ERROR_MSG_WRONG_REGION"], "APAC"), Strings.GetFormat(StringID.ERROR_MSG_WRONG_REGION, "APAC"));
            Assert.Contains("APAC", Strings.GetFormat(StringID.ERROR_MSG_WRONG_REGION, "APAC"));
            Assert.Equal("NO_SUCH_KEY:EnglishFinal", Strings.Get("NO_SUCH_KEY"));
            Assert.Equal("NO_SUCH_KEY:French", Strings.Get("NO_SUCH_KEY", Language.French));
        }

        // A served strings file that isn't JSON: the parser's failure reaches the table's own check, which falls back
        // to the built-in file (there is none) instead of loading nothing in silence.
        [Fact]
        public void AStringsFileThatIsNotJsonFailsToParseAndTheTableFallsBack()
        {
            File.WriteAllText(Path.Combine(ServedDataFolder, "EnglishFinal.json"), "<html>not found</html>");
            List<string> errors = new List<string>();
            Application.LogCallback onLog = delegate (string condition, string stackTrace, LogType type)
            {
                if (type == LogType.Error)
                {
                    errors.Add(condition);
                }
            };
            Application.logMessageReceived += onLog;
            try
            {
                RunBootFlow();
            }
            finally
            {
                Application.logMessageReceived -= onLog;
            }

            Assert.Contains(errors, delegate (string e) { return e.Contains("Invalid JSON"); });
            Assert.Contains("Loading default language file...", errors);
            Assert.Equal("Settings", Strings.Get(StringID.SETTINGS_TITLE));
        }

        // The game config served with releaseScientist false: once the databases are loaded, the Scientist's cards
        // and class are marked unreleased.
        [Fact]
        public void AServedGameConfigWithoutTheScientistMarksItsCardsAndClassUnreleased()
        {
            // as in a new process: the processor asks for the config once
            typeof(GameConfigProcessor).GetField("_gc", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            Backend.GameConfig["releaseScientist"] = false;
            try
            {
                RunBootFlow();
                CharacterClass scientist = Globals.CharacterClassesDatabase.GetCharacterClass(CharacterClassType.Scientist);
                Assert.True(StepUntil(delegate { return scientist.IsOverriddenAsUnreleased; }));
                List<CardHolder> cards = Globals.CardsDatabase.Cards.Where(delegate (CardHolder c) { return c.Class == CharacterClassType.Scientist; }).ToList();
                Assert.NotEmpty(cards);
                Assert.All(cards, delegate (CardHolder c) { Assert.False(c.Released); });
                Assert.False(GameTools.IsPlayableCharacterClassType(CharacterClassType.Scientist));
                Assert.True(Globals.CardsDatabase.Cards.Exists(delegate (CardHolder c) { return c.Class == CharacterClassType.Knight && c.Released; }));
            }
            finally
            {
                // the databases stay loaded for the next tests: the config served again releases the Scientist
                Backend.GameConfig["releaseScientist"] = true;
                ((GameConfigService)OnlineServiceLocator.GetOnlineService(OnlineServiceKey.GAMECFG)).RetrieveGameConfig();
                StepUntil(delegate { return !GameTools.IsScientistOverriddenAsUnplayable; });
            }
        }

        [Fact]
        public void TheCardFilterKeepsOnlyTheCardsMatchingEveryActiveRule()
        {
            RunBootFlow();
            List<CardHolder> cards = Globals.CardsDatabase.Cards.Where(delegate (CardHolder c) { return c.DatabaseId != 0; }).ToList();
            CardFilter filter = new CardFilter();
            filter.SetCharacterClass(CharacterClassType.Ninja);
            List<CardHolder> ninja = cards.Where(filter.Filter).ToList();
            Assert.Contains(ninja, delegate (CardHolder c) { return c.Class == CharacterClassType.None; });
            Assert.All(ninja, delegate (CardHolder c) { Assert.True(c.Class == CharacterClassType.Ninja || c.Class == CharacterClassType.None); });

            filter.SetClassCardsOnly(true);
            Assert.All(cards.Where(filter.Filter), delegate (CardHolder c) { Assert.Equal(CharacterClassType.Ninja, c.Class); });

            filter.SetFilterByManaCost(1, true);
            filter.SetFilterByType(CardType.Weapon, true);
            Assert.True(filter.IsActive());
            Assert.Equal(cards.Where(delegate (CardHolder c) { return c.Class == CharacterClassType.Ninja && c.ManaCost == 1 && c.Type == CardType.Weapon; }).Select(delegate (CardHolder c) { return c.DatabaseId; }),
                cards.Where(filter.Filter).Select(delegate (CardHolder c) { return c.DatabaseId; }));

            filter.ClearFilter();
            Assert.False(filter.IsActive());
            CardHolder expensive = new CardHolder { Class = CharacterClassType.Ninja, ManaCost = 12, Type = CardType.Item, CardSet = CardSet.Hero, Name = "CARD_1_NAME", CardDescription = "CARD_1_DESC" };
            filter.SetFilterByManaCost(8, true);
            Assert.True(filter.Filter(expensive));
            filter.SetFilterByManaCost(8, false);

            CardHolder described = cards.First(delegate (CardHolder c) { return c.Class == CharacterClassType.Ninja && c.CardDescription.Length > 8; });
            filter.SetFilterByName("  " + described.CardDescription.Substring(2, 6).ToUpper() + " ");
            Assert.True(filter.Filter(described));
            expensive.CardSet = CardSet.Unreleased;
            filter.SetFilterByName(string.Empty);
            Assert.False(filter.Filter(expensive));
            filter.SetReleasedOnly(false);
            Assert.True(filter.Filter(expensive));
        }
    }
}
