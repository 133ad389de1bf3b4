using System;
using System.Collections.Generic;
using Assets.Scripts;
using System.Reflection;
using Assets.Scripts.Mono.Menus;
using Assets.Scripts.NetworkClasses;
using Backend;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class SocialTests : GameTest
    {
        [Fact]
        public void AFriendInvitationIsSeenAfterAPollAcceptedAndBothListsShowTheFriendship()
        {
            RunBootFlow();
            ProfileSession alice = LogIn(Menu.ClientProfileSession);
            ProfileSession bob = LogIn(ProfileSessionFactory.spawn(null));
            SocialFacade aliceSocial = new SocialFacade(alice.Profile);
            SocialFacade bobSocial = new SocialFacade(bob.Profile);
            List<Notification> bobNotifications = new List<Notification>();
            bobSocial.NotificationReceived += bobNotifications.Add;
            aliceSocial.Init();
            bobSocial.Init();
            try
            {
                NodeProfileEventArgs sent = null;
                aliceSocial.AddFriend(bob.Profile.gamertag.ToString(), delegate (NodeProfileEventArgs e) { sent = e; });
                Assert.True(StepUntil(delegate { return sent != null; }));
                Assert.True(sent.success, sent.errorMessage);

                Assert.True(StepUntil(delegate { return bobSocial.FindReceivedInvite(alice.Profile.id) != null; }));
                Assert.IsType<FriendUpdateNotification>(bobNotifications[0]);
                Assert.Equal("request", ((FriendUpdateNotification)bobNotifications[0]).action);
                Assert.True(StepUntil(delegate { return aliceSocial.FindSentInvite(bob.Profile.id) != null; }));

                NodeProfileEventArgs accepted = null;
                bobSocial.AcceptFriendInvite(bobSocial.FindReceivedInvite(alice.Profile.id).id, delegate (NodeProfileEventArgs e) { accepted = e; });
                Assert.True(StepUntil(delegate { return accepted != null; }));
                Assert.True(accepted.success, accepted.errorMessage);

                Assert.True(StepUntil(delegate { return bobSocial.FindFriend(alice.Profile.id) != null && aliceSocial.FindFriend(bob.Profile.id) != null; }));
                Assert.Empty(bobSocial.ReceivedFriendInvites);
                Assert.Empty(aliceSocial.SentFriendInvites);
                Assert.Equal(bob.Profile.gamertag.ToString(), aliceSocial.FindFriend(bob.Profile.id).username);
            }
            finally
            {
                aliceSocial.Dispose();
                bobSocial.Dispose();
            }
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
