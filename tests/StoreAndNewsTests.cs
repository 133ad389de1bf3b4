using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Assets.Scripts;
using Assets.Scripts.IngameNews;
using Assets.Scripts.Localization;
using Assets.Scripts.Mono.Common;
using Assets.Scripts.Mono.Menus;
using Assets.Scripts.Mono.Menus.LeftColumns;
using Assets.Scripts.Mono.Menus.RightBodies;
using Assets.Scripts.NetworkClasses;
using Backend;
using Boot;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StoreAndNewsTests : GameTest
    {
        [Fact]
        public void TheSeasonInfoIsReadFromTheServer()
        {
            RunBootFlow();
            Backend.SeasonEnd = new DateTime(2027, 1, 15, 12, 0, 0, DateTimeKind.Utc);
            SeasonService service = (SeasonService)OnlineServiceLocator.GetOnlineService(OnlineServiceKey.SEASON);
            SeasonInfos infos = null;
            service.GetCurrentSeasonInfosCompleted += delegate (object sender, EventArgs e) { infos = e as SeasonInfos; };

            service.GetCurrentSeasonInfos();

            Assert.True(StepUntil(delegate { return infos != null; }));
            Assert.Equal(Backend.CurrentSeason, infos.value);
            Assert.Equal(Backend.SeasonEnd, infos.endDate.ToUniversalTime());
        }

        [Fact]
        public void TheNewsFeedAndItsImageAreRead()
        {
            RunBootFlow();
            Backend.NewsText = "Season 3 starts today.";
            string publicFolder = Path.Combine(ServedDataFolder, "public");
            Directory.CreateDirectory(Path.Combine(publicFolder, "news"));
            byte[] image = new byte[] { 137, 80, 78, 71, 1, 2, 3 };
            File.WriteAllBytes(Path.Combine(publicFolder, "news", "banner.png"), image);
            Backend.PublicFolder = publicFolder;
            bool loaded = false;
            EventHandler<EventArgs> loadComplete = delegate { loaded = true; };
            NewsFeed.LoadComplete += loadComplete;
            object downloaded = null;
            try
            {
                NewsFeed.Load();
                NewsFeed.DownloadImageFromServer(Backend.BaseUrl + "news/banner.png", delegate (object sender, EventArgs e) { downloaded = ((NewsFeedDonwloadImageEventArgs)e).data; });

                Assert.True(StepUntil(delegate { return loaded && downloaded != null; }));
            }
            finally
            {
                NewsFeed.LoadComplete -= loadComplete;
                Backend.PublicFolder = null;
            }
            Assert.Equal("Season 3 starts today.", NewsFeed.Content);
            Assert.Equal(image, (byte[])downloaded);
        }

        [Fact]
        public void TheInGameNewsAreReadFromThisMachine()
        {
            RunBootFlow();
            InGameNewsNetworkHandler handler = new GameObject("InGameNews").AddComponent<InGameNewsNetworkHandler>();
            bool completed = false;

            handler.FetchInGameNews(delegate { completed = true; });

            Assert.True(StepUntil(delegate { return completed; }));
            Assert.Single(handler.newsItems);
            Assert.Equal("Welcome", handler.newsItems[0].title);
            Assert.Equal("The local server is up.", handler.newsItems[0].message);
            Assert.Equal(1, handler.newsItems[0].priority);
            Assert.False(handler.newsItems[0].obj.ispaid);
            Assert.Contains("GET /v1/spaces/news", Backend.RequestLog);
            object banner = null;
            NewsFeed.DownloadImageFromServer(InGameNewsHandler.GetMediaURL(handler.newsItems[0]), delegate (object sender, EventArgs e) { banner = ((NewsFeedDonwloadImageEventArgs)e).data; });
            Assert.True(StepUntil(delegate { return banner != null; }), "the news item's banner was not served");
        }
    
        [Fact]
        public void BuyingACardPackSendsTheStoresTradeAndTakesItsPrice()
        {
            RunBootFlow();
            ShopCardPackBody body = OpenCardPackShop(250);
            MenuUIManager menu = UnityEngine.Object.FindObjectOfType<MenuUIManager>();
            ProfileSession session = Menu.ClientProfileSession;
            int tasksBefore = Backend.ReceivedTasks.Count;
            bool bought = false;
            session.SecondaryTradeCompleted += delegate { bought = true; };

            body.BuyButtonClicked.Invoke();

            Assert.True(StepUntil(delegate { return bought && session.Currency == 150; }));
            List<BackendReceivedTask> tasks = Backend.ReceivedTasks.GetRange(tasksBefore, Backend.ReceivedTasks.Count - tasksBefore);
            BackendReceivedTask trade = tasks.Find(delegate (BackendReceivedTask t) { return t.TaskType.EndsWith("ExecuteSecondaryTradeProfileTask"); });
            Assert.NotNull(trade);
            JObject task = JObject.Parse(trade.Json);
            Assert.Equal("5000", (string)task["_o"]["trade_id"]);
            Assert.Equal("100", (string)task["_o"]["source"]["items"][0]["amount"]);
            Assert.Equal(1, (int)task["_count"]);
            Assert.Equal(1, session.BoosterCount);

            // the popup's Open, the machine's button, a tap on each card of the pack; back once the five are revealed
            BoosterOpeningPanel booster = null;
            Assert.Empty(MenuScene.Logged(delegate
            {
                UnityEngine.Object.FindObjectOfType<GenericPopup>().ConfirmButton.onClick.Invoke();
                booster = UnityEngine.Object.FindObjectOfType<BoosterOpeningPanel>();
                ((UnityEngine.UI.Button)MatchScene.GetField(booster, "_openPackButton")).onClick.Invoke();
                Assert.True(StepUntil(delegate { return booster.IsBoosterOpened; }), "the pack's cards did not come out");
                List<GraphicCard3d> cards = (List<GraphicCard3d>)MatchScene.GetField(booster, "_cardList");
                Assert.Equal(5, cards.Count);
                foreach (GraphicCard3d card in cards)
                {
                    Assert.False(booster.BackButton.gameObject.activeSelf);
                    card.GetComponent<TouchScript.Gestures.TapGesture>().RaiseTapped();
                }
                booster.BackButton.onClick.Invoke();
                BootScene.StepFrame();
                booster.BackButton.onClick.Invoke();
                Assert.True(StepUntil(delegate { return MenuScene.State(menu) == EMenuState.MainMenu; }), "the booster's back button did not lead back");
            }));
            Assert.False(booster.gameObject.activeSelf);
        }

        [Fact]
        public void ACardPackIsRefusedBeforeAnyRequestWhenTheCurrencyIsShort()
        {
            RunBootFlow();
            ShopCardPackBody body = OpenCardPackShop(99);
            int requestsBefore = Backend.RequestLog.Count;

            body.BuyButtonClicked.Invoke();
            for (int i = 0; i < 30; i++)
            {
                BootScene.StepFrame();
            }

            List<string> requests = Backend.RequestLog.GetRange(requestsBefore, Backend.RequestLog.Count - requestsBefore);
            Assert.DoesNotContain("POST /tasks/v1/request", requests);
            GenericPopup popup = UnityEngine.Object.FindObjectOfType<GenericPopup>();
            Assert.NotNull(popup);
            Assert.Equal(Strings.Get(StringID.SHOP_DESC_NOT_ENOUGH_CURRENCY), popup.transform.Find("_content").GetComponent<TextMeshProUGUI>().text);
        }

        [Fact]
        public void OnlyThePromosWhoseUtcWindowHoldsNowAreActiveWhateverTheDeviceTimeZone()
        {
            RunBootFlow();
            DynamicStore store = (DynamicStore)OnlineServiceLocator.GetOnlineService(OnlineServiceKey.DS);
            JToken promos = Backend.Store["promos"];
            DateTime now = DateTime.UtcNow;
            Backend.Store["promos"] = new JArray(Promo("Ended", now.AddHours(-5), now.AddHours(-2)), Promo("Current", now.AddHours(-1), now.AddHours(2)), Promo("Coming", now.AddHours(2), now.AddHours(5)));
            string zone = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
            TimeZoneInfo.ClearCachedData();
            try
            {
                store.Refresh();
                Assert.True(StepUntil(delegate { return store.Promos.Count == 3; }));

                List<DynamicStorePromo> active = store.GetAllActivePromos();

                Assert.Single(active);
                Assert.Equal("Current", active[0].title);
                Assert.Equal("Current", store.GetPromoForTrade("5000").title);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
                Backend.Store["promos"] = promos;
                store.Refresh();
                StepUntil(delegate { return store.Promos.Count == 1; });
            }
        }

        private static JObject Promo(string title, DateTime start, DateTime end)
        {
            JObject promo = new JObject();
            promo["title"] = title;
            promo["start_date"] = start.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
            promo["end_date"] = end.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
            promo["occur_every"] = "";
            promo["rebate"] = "0";
            promo["bonus"] = "10";
            promo["trade_ids"] = new JArray("5000");
            return promo;
        }

        // The shop's card pack page as the player opens it from the menu's main menu, logged in through the menu with
        // the currency given.
        private static ShopCardPackBody OpenCardPackShop(int currency)
        {
            MenuUIManager menu = MenuScene.Build();
            MenuScene.LogIn(menu, "store-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            ProfileSession session = Menu.ClientProfileSession;
            JObject sec = (JObject)JObject.Parse(Backend.GetProfileDocument(session.Profile.id))["sec"];
            sec["currency"] = currency;
            Backend.SetSecuredData(session.Profile.id, sec.ToString());
            NodeProfileEventArgs loaded = null;
            session.RequestProfileCommand(new LoadProfileCommand(), delegate (object sender, NodeProfileEventArgs e) { loaded = e; });
            Assert.True(StepUntil(delegate { return loaded != null; }));
            Assert.Equal(currency, session.Currency);
            ((MainMenuColumn)MatchScene.GetField(menu, "_mainMenuColumn")).ShopButtonClickedEvent.Invoke();
            ((ShopColumn)MatchScene.GetField(menu, "_shopColumn")).CardPacksButtonClicked.Invoke();
            return (ShopCardPackBody)MatchScene.GetField(menu, "_shopCardPackBody");
        }
    }
}
