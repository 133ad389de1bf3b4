using System;
using System.Collections.Generic;
using Assets.Scripts;
using System.Reflection;
using Assets.Scripts.Mono.Menus;
using Assets.Scripts.Mono.Social;
using Assets.Scripts.NetworkClasses;
using Backend;
using Boot;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class SocialTests : GameTest
    {
        // Two players with the friends overlay (SocialUI, from the player bundle): one in the menu, the other with an
        // overlay of its own, each opened with its arrow. The second adds the first (add friends, the gamertag typed,
        // send) and sees the sent invitation as a row; the first sees it as a row of its list and refuses it with the
        // row's no button; invited again, accepts it with the yes button; both lists then show the other as a friend's
        // row, the first's under its one title (no row left empty).
        [Fact]
        public void AFriendInvitationIsARowOfBothListsAcceptedWithItsButtonAndBothListsShowTheFriend()
        {
            RunBootFlow();
            MenuUIManager menu = MenuScene.Build();
            MenuScene.LogIn(menu, "s" + Guid.NewGuid().ToString("N").Substring(0, 8));
            ProfileSession alice = Menu.ClientProfileSession;
            ProfileSession bob = LogIn(ProfileSessionFactory.spawn(null));
            SocialUI aliceUi = (SocialUI)MatchScene.GetField(menu, "_socialUi");
            SocialUI bobUi = SocialUI.SpawnSocialUi(bob.Profile);
            SocialPanel aliceList = (SocialPanel)MatchScene.GetField(aliceUi, "_friendOverviewPanel");
            FriendOverviewPanel bobList = (FriendOverviewPanel)MatchScene.GetField(bobUi, "_friendOverviewPanel");
            InviteFriendPanel bobInvites = (InviteFriendPanel)MatchScene.GetField(bobUi, "_inviteFriendPanel");

            Assert.Empty(MenuScene.Logged(delegate
            {
                Tap(aliceUi, "_arrowButton");
                Tap(bobUi, "_arrowButton");
                bobList.AddFriendsButtonClickedEvent.Invoke();
                foreach (string answer in new string[] { "_noButton", "_yesButton" })
                {
                    ((InputField)MatchScene.GetField(bobInvites, "_friendGamertagField")).text = alice.Profile.gamertag.ToString();
                    Assert.True(((Button)MatchScene.GetField(bobInvites, "_sendButton")).interactable);
                    Tap(bobInvites, "_sendButton");
                    Assert.True(StepUntil(delegate { return Rows(bobInvites).Length == 1 && Rows(aliceList).Length == 1; }), "no invitation row");
                    Tap(Rows(aliceList)[0], answer);
                    Assert.True(StepUntil(delegate { return Rows(bobInvites).Length == 0 && (answer == "_yesButton" || Rows(aliceList).Length == 0); }), "the invitation stayed");
                }
                Assert.True(StepUntil(delegate { return Rows(bobInvites).Length == 0 && Rows(aliceList).Length == 1 && ((Button)MatchScene.GetField(Rows(aliceList)[0], "_fightButton")).gameObject.activeSelf; }), "no friend row");
                Tap(bobInvites.BackButton, null);
                Assert.True(StepUntil(delegate { return Rows(bobList).Length == 1; }), "no friend row for the other");
            }));
            Assert.Equal(bob.Profile.gamertag.ToString(), ((TMPro.TextMeshProUGUI)MatchScene.GetField(Rows(aliceList)[0], "_friendNameText")).text);
            Transform content = ((ScrollRect)MatchScene.GetField(aliceList, "_scrollRect")).content;
            Assert.Equal(2, content.childCount);
            Assert.Equal("Online (1)", content.GetChild(0).GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.Equal(alice.Profile.gamertag.ToString(), ((TMPro.TextMeshProUGUI)MatchScene.GetField(Rows(bobList)[0], "_friendNameText")).text);
            // closed by a tap beside it, the overlay leaves no back-key listener: the back key does not open it again
            Tap(bobUi, "_arrowButton");
            Tap(aliceUi, "_overlay");
            Input.SetKeyDown(KeyCode.Escape, true);
            BootScene.StepFrame();
            Input.SetKeyDown(KeyCode.Escape, false);
            Assert.False(aliceUi.IsOpened);
            bobUi.Clear();
        }

        [Fact]
        public void ADuelInvitationReachesTheFriendAndItsAcceptanceComesBack()
        {
            RunBootFlow();
            ProfileSession alice = LogIn(Menu.ClientProfileSession);
            ProfileSession bob = LogIn(ProfileSessionFactory.spawn(null));
            SocialFacade aliceSocial = new SocialFacade(alice.Profile);
            SocialFacade bobSocial = new SocialFacade(bob.Profile);
            aliceSocial.Init();
            bobSocial.Init();
            try
            {
                MakeFriends(aliceSocial, bobSocial, bob.Profile.gamertag.ToString(), alice.Profile.id);
                NodeProfileEventArgs invited = null;

                Assert.True(aliceSocial.ChallengeFriend(bob.Profile.id, delegate (NodeProfileEventArgs e) { invited = e; }));

                Assert.True(StepUntil(delegate { return invited != null && bobSocial.CurrentDuelInfo != null; }));
                Assert.True(invited.success, invited.errorMessage);
                Assert.Equal(alice.Profile.id, bobSocial.CurrentDuelInfo.emitterId);
                Assert.Equal(bob.Profile.id, bobSocial.CurrentDuelInfo.receiverId);
                Assert.Equal(aliceSocial.CurrentDuelInfo.storageKey, bobSocial.CurrentDuelInfo.storageKey);

                NodeProfileEventArgs accepted = null;
                bobSocial.AcceptChallenge(delegate (NodeProfileEventArgs e) { accepted = e; });
                Assert.True(StepUntil(delegate { return accepted != null && aliceSocial.CurrentDuelInfo.challengeAccepted; }));
                Assert.True(accepted.success, accepted.errorMessage);
            }
            finally
            {
                aliceSocial.Dispose();
                bobSocial.Dispose();
            }
        }

        [Fact]
        public void ADuelIsOfferedOnlyToAFriendAndAnsweredOnlyWhenOneIsActive()
        {
            RunBootFlow();
            ProfileSession alice = LogIn(Menu.ClientProfileSession);
            ProfileSession bob = LogIn(ProfileSessionFactory.spawn(null));
            SocialFacade aliceSocial = new SocialFacade(alice.Profile);
            aliceSocial.Init();
            try
            {
                Assert.True(StepUntil(delegate { return Backend.RequestLog.Contains("GET /friends/v1/list/" + alice.Profile.id); }));
                int requests = Backend.RequestLog.Count;
                NodeProfileEventArgs answered = null;

                Assert.False(aliceSocial.ChallengeFriend(bob.Profile.id, delegate (NodeProfileEventArgs e) { answered = e; }));
                aliceSocial.AcceptChallenge(delegate (NodeProfileEventArgs e) { answered = e; });

                Assert.NotNull(answered);
                Assert.False(answered.success);
                Assert.Null(aliceSocial.CurrentDuelInfo);
                Assert.DoesNotContain(Backend.RequestLog.GetRange(requests, Backend.RequestLog.Count - requests), delegate (string r) { return r.Contains("/duels/v1/"); });
            }
            finally
            {
                aliceSocial.Dispose();
            }
        }

        [Fact]
        public void ADeclinedInvitationLeavesBothListsAndAnInvitationToAnUnknownPlayerFails()
        {
            RunBootFlow();
            ProfileSession alice = LogIn(Menu.ClientProfileSession);
            ProfileSession bob = LogIn(ProfileSessionFactory.spawn(null));
            SocialFacade aliceSocial = new SocialFacade(alice.Profile);
            SocialFacade bobSocial = new SocialFacade(bob.Profile);
            aliceSocial.Init();
            bobSocial.Init();
            try
            {
                NodeProfileEventArgs unknown = null;
                aliceSocial.AddFriend("nobody#0000", delegate (NodeProfileEventArgs e) { unknown = e; });
                Assert.True(StepUntil(delegate { return unknown != null; }));
                Assert.False(unknown.success);
                Assert.Equal((int)NOSEC.USERNAME_NOT_FOUND, unknown.errorCode);

                NodeProfileEventArgs sent = null;
                aliceSocial.AddFriend(bob.Profile.gamertag.ToString(), delegate (NodeProfileEventArgs e) { sent = e; });
                Assert.True(StepUntil(delegate { return sent != null && bobSocial.FindReceivedInvite(alice.Profile.id) != null; }));
                NodeProfileEventArgs declined = null;

                bobSocial.DeclineFriendInvite(bobSocial.FindReceivedInvite(alice.Profile.id).id, delegate (NodeProfileEventArgs e) { declined = e; });

                Assert.True(StepUntil(delegate { return declined != null && bobSocial.ReceivedFriendInvites.Count == 0 && aliceSocial.SentFriendInvites.Count == 0 && Backend.SentNotifications.Exists(delegate (BackendSentNotification n) { return n.ProfileId == alice.Profile.id && n.Json.Contains("decline"); }); }));
                Assert.True(declined.success);
                Assert.Empty(aliceSocial.Friends);
                Assert.Empty(bobSocial.Friends);
            }
            finally
            {
                aliceSocial.Dispose();
                bobSocial.Dispose();
            }
        }

        [Fact]
        public void TheLeaderboardPanelListsTheEntriesInRankOrder()
        {
            RunBootFlow();
            ProfileSession first = LogIn(ProfileSessionFactory.spawn(null));
            ProfileSession second = LogIn(ProfileSessionFactory.spawn(null));
            ProfileSession me = LogIn(Menu.ClientProfileSession);
            SetSecured(first.Profile.id, 1, 40);
            SetSecured(me.Profile.id, 1, 12);
            SetSecured(second.Profile.id, 2, 90);
            GameObject go = new GameObject("LeaderboardPanel");
            go.SetActive(false);
            LeaderboardPanel panel = go.AddComponent<LeaderboardPanel>();
            ScrollRect scroll = new GameObject("Scroll").AddComponent<ScrollRect>();
            scroll.content = new GameObject("Content", typeof(RectTransform)).GetComponent<RectTransform>();
            Text witness = new GameObject("Witness").AddComponent<Text>();
            witness.gameObject.SetActive(false);
            SetField(panel, "_scrollRect", scroll);
            SetField(panel, "_seasonEndDateText", new GameObject("SeasonEnd").AddComponent<Text>());
            SetField(panel, "_leaderboardStatusText", new GameObject("Status").AddComponent<Text>());
            SetField(panel, "_entryWitness", witness);
            go.SetActive(true);

            panel.LoadLeaderboard();

            Assert.True(StepUntil(delegate { return scroll.content.childCount > 0; }));
            Assert.Equal("#1 " + first.Profile.gamertag + " - RANK 1 (40 stars)", scroll.content.GetChild(0).GetComponent<Text>().text);
            Assert.Equal("#2 " + me.Profile.gamertag + " - RANK 1 (12 stars)", scroll.content.GetChild(1).GetComponent<Text>().text);
            Assert.Equal(Color.green, scroll.content.GetChild(1).GetComponent<Text>().color);
            Assert.Equal("#3 " + second.Profile.gamertag + " - RANK 2 (90 stars)", scroll.content.GetChild(2).GetComponent<Text>().text);
        }

        // Both users' lists show the friendship: one invites the other, who accepts (SocialFacade's own calls).
        private static void MakeFriends(SocialFacade inviter, SocialFacade invited, string invitedGamertag, string inviterId)
        {
            NodeProfileEventArgs sent = null;
            inviter.AddFriend(invitedGamertag, delegate (NodeProfileEventArgs e) { sent = e; });
            Assert.True(StepUntil(delegate { return sent != null && invited.FindReceivedInvite(inviterId) != null; }));
            NodeProfileEventArgs accepted = null;
            invited.AcceptFriendInvite(invited.FindReceivedInvite(inviterId).id, delegate (NodeProfileEventArgs e) { accepted = e; });
            Assert.True(StepUntil(delegate { return accepted != null && invited.FindFriend(inviterId) != null && inviter.Friends.Count > 0; }));
        }

        // A tap on a button of the screen (the object's button field named, or the button itself).
        private static void Tap(object owner, string buttonField)
        {
            ((Button)(buttonField == null ? owner : MatchScene.GetField(owner, buttonField))).onClick.Invoke();
        }

        // The rows of a friends overlay's list.
        private static FriendEntry[] Rows(SocialPanel panel)
        {
            return ((ScrollRect)MatchScene.GetField(panel, "_scrollRect")).content.GetComponentsInChildren<FriendEntry>();
        }

        // The server's rank and stars of a profile (its secured data).
        private static void SetSecured(string profileId, int rank, int stars)
        {
            JObject sec = (JObject)JObject.Parse(Backend.GetProfileDocument(profileId))["sec"];
            sec["rank"] = rank;
            sec["stars"] = stars;
            Backend.SetSecuredData(profileId, sec.ToString());
        }

        // As the scene file sets a serialized field.
        private static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }
    }
}
