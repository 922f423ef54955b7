/*
 * Tests for the mailbox, the leaderboard entry popup and heart sending, driven by scripted session
 * commands and by clicks on the running game. Each test calls Start to reset the graph and the
 * service, boot the game with its hearts and prefs, and log in if asked. Run then feeds commands
 * to the session in order. The tests check UI text, saved hearts and the graph's open and sent
 * requests. Two tests call private handlers through reflection to reach inputs that the commands
 * cannot produce.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Facebook.Unity;
using Player;
using QuameVio.Frameworks.Localization;
using QuameVio.Lannodex;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Lannodex.Tests
{
    public class SocialTests
    {
        /// <summary>
        /// Shared entry with id "f9", name "Zed", rank 4 and level 12; the leaderboard test expects
        /// these values as the shown name, rank, level and picture name "f9_picture".
        /// </summary>
        static readonly LeaderboardUserInfoData Zed = LeaderboardUserInfoData.GetInstance("f9", "Zed", 4, 12);

        /// <summary>
        /// The order of steps matters: the graph and service are replaced before Game.Start, and
        /// prefs run inside the setup callback so their values exist when the game first reads
        /// them. Login happens only after the game has started.
        /// </summary>
        static void Start(int hearts = 3, bool loggedIn = true, System.Action prefs = null)
        {
            FacebookGraph.Reset();
            FbService.instance = new FbService();
            Game.Start(d =>
            {
                d.hearts = hearts;
                prefs?.Invoke();
            });
            if (loggedIn)
            {
                FbService.instance.Login(new string[0]);
            }
        }

        /// <summary>
        /// Commands run one at a time in the given order, so a "wait" delays only the commands
        /// after it.
        /// </summary>
        static void Run(params string[] lines)
        {
            foreach (var line in lines)
            {
                Session.Execute(line);
            }
        }

        static string L(string key) => Localization.GetText(key);

        /// <summary>
        /// Expected mail text for a received heart, for example Gave("Ann") is "Ann", the localized
        /// gave text, a space, then the localized send text.
        /// </summary>
        static string Gave(string name) => name + L("GaveHeart_Text") + " " + L("SendHeart_Text");

        static string Text(string name) => Game.Get<Text>(name).text;

        /// <summary>
        /// Message texts of all mail item clones, in the order FindAll returns them.
        /// </summary>
        static string[] Mails() => Session.FindAll("MailItem(Clone)").Select(i => i.transform.Find("MessageText").GetComponent<Text>().text).ToArray();

        /// <summary>
        /// Each sent request as "toId:data", for example "f9:SentLife".
        /// </summary>
        static string[] Sent() => FacebookGraph.SentRequests.Select(r => r.toId + ":" + r.data).ToArray();

        [Fact]
        public void MailboxLogsInThenShowsOneItemPerFriendAndAcceptsAHeart()
        {
            Start(3, false);
            Run("deeplink heartReceived");
            Assert.Equal(L("NotConnectedtoFB"), Text("NoMessagesText"));
            Assert.Null(Game.Find("SendAllButton"));

            Game.Click("FacebookButton");
            Assert.NotNull(Game.Find("SendAllButton"));
            Assert.Null(Game.Find("FacebookButton"));

            // After login, the mailbox is closed and reopened with two friends, giving one item
            // each, Ann before Bo.
            Run("click MailboxPopup/CloseButton", "wait 1", "friend f1 Ann SentLife", "friend f2 Bo RequestLife", "deeplink heartReceived");
            Assert.Equal(new[] { Gave("Ann"), "Bo" + L("AskHeart_Text") }, Mails());
            // The ProfileImage looked up with 2 is on Bo's item, so it shows f2's picture.
            Assert.Equal("f2_picture", Game.Get<Image>("ProfileImage", 2).sprite.name);

            // Accepting Ann's heart raises hearts from 3 to 4 and plays the sound. Only f2's
            // request is left, and Ann's item then shows the ask text.
            Game.Click("AcceptButton");
            Assert.Equal(4, Game.Save.hearts);
            Assert.Contains("PlayOneShot Heart", EngineHost.Log);
            Assert.Equal(new[] { "f2" }, FacebookGraph.Requests.Select(r => r.fromId));
            Assert.Equal("Ann" + L("AskHeart_Text"), Mails()[0]);
        }

        [Fact]
        public void LeaderboardEntryShowsTheSavedEntryAndHomeReopensItAfterTheSceneReload()
        {
            Start(prefs: () => LeaderboardUserInfoData.SaveDataToPref(Zed));
            Run("deeplink heartSend");
            Assert.Equal(new[] { "Zed", "4", "12", "f9_picture" },
                new[] { Text("UserName"), Text("UserRank"), Text("UserLevel"), Game.Get<Image>("UserFBSprite").sprite.name });

            Game.Click("HeartButton");
            Assert.Equal(new[] { "f9:SentLife" }, Sent());

            var shown = Game.Find("LannodexLeaderboardUserInfoPopup");
            // A different entry is saved after the popup opens, so the reopened popup must still
            // show Zed and not this entry.
            LeaderboardUserInfoData.SaveDataToPref(LeaderboardUserInfoData.GetInstance("f8", "Other", 1, 1));
            Run("click HomeButton", "wait 1");
            // Unity's overloaded == makes a destroyed object compare equal to null, so this shows
            // the old popup went away with the scene.
            Assert.True(shown == null);
            Assert.Equal("Zed", Text("LannodexLeaderboardUserInfoPopup/UserName"));
            Assert.False(LeaderboardUserInfoData.PrefSetForSceneChange());
        }

        [Theory]
        [InlineData(1, true)]
        [InlineData(2, false)]
        public void OnlyTheSetSceneChangeFlagOpensTheEntryAtStart(int flag, bool opens)
        {
            // A flag of 1 opens the popup at start and 2 does not. With no saved entry, the popup
            // shows an empty name and rank "0".
            Start(prefs: () => PlayerPrefs.SetInt("CollectionOpenLoaderboardsPref", flag));
            Assert.Equal(opens, Game.Find("LannodexLeaderboardUserInfoPopup") != null);
            if (opens)
            {
                Assert.Equal(new[] { "", "0" }, new[] { Text("UserName"), Text("UserRank") });
                Assert.False(LeaderboardUserInfoData.PrefSetForSceneChange());
            }
        }

        [Fact]
        public void AHeartIsAcceptedOnlyBelowTheCap()
        {
            // Starting at 4 hearts, the first accept reaches 5. A second accept at 5 changes
            // nothing, and Bo's request and item stay.
            Start(4);
            Run("friend f1 Ann SentLife", "friend f2 Bo SentLife", "deeplink heartReceived", "click AcceptButton");
            Assert.Equal(5, Game.Save.hearts);

            Run("click AcceptButton 2");
            Assert.Equal(5, Game.Save.hearts);
            Assert.Equal(new[] { "f2" }, FacebookGraph.Requests.Select(r => r.fromId));
            Assert.Equal(Gave("Bo"), Mails()[1]);
        }

        [Fact]
        public void AnsweringARequestSendsAHeartAndRemovesItAndSendAllSendsToEveryFriend()
        {
            Start();
            // Answering Ann's request sends f1 a heart and removes her item, while Bo's item and
            // request stay.
            Run("friend f1 Ann RequestLife", "friend f2 Bo SentLife", "deeplink heartReceived", "click AcceptButton");
            Assert.Equal(new[] { "f1:SentLife" }, Sent());
            Assert.Equal(new[] { Gave("Bo") }, Mails());
            Assert.Equal(new[] { "f2" }, FacebookGraph.Requests.Select(r => r.fromId));

            // Send-all adds one heart for each friend after the earlier send, giving three sent
            // requests.
            Run("click SendAllButton");
            Assert.Equal(new[] { "f1:SentLife", "f1:SentLife", "f2:SentLife" }, Sent());
        }

        [Fact]
        public void RequestsMissingFieldsOrTypeAreSkippedUnknownTypesDeletedAndOneItemShownPerFriend()
        {
            Start();
            FacebookGraph.AddFriendRequest("f1", "Ann", "SentLife", "hi");
            FacebookGraph.AddFriendRequest("f1", "Ann", "RequestLife", "hi");
            FacebookGraph.AddFriendRequest("f2", null, "SentLife", "hi");
            FacebookGraph.AddFriendRequest(null, "Cy", "SentLife", "hi");
            FacebookGraph.AddFriendRequest("f3", "Di", "SentLife", null);
            FacebookGraph.AddFriendRequest("f4", "Ed", null, "hi");
            // The request with an unrecognized type is the one the mailbox is expected to delete;
            // the others stay in the graph even when skipped.
            string legacy = FacebookGraph.AddFriendRequest("f5", "Fa", "Ask your friends for lives", "Ask your friends for lives");
            // Ids expected to remain, in their original order.
            var kept = FacebookGraph.Requests.Select(r => r.id).Where(id => id != legacy).ToArray();
            Run("deeplink heartReceived");
            Assert.Equal(new[] { Gave("Ann") }, Mails());
            Assert.Equal(kept, FacebookGraph.Requests.Select(r => r.id));

            // Answers the graph stand-in never gives: no data, data that is not a list, entries of the wrong shape.
            var popup = Game.Get<MailboxPopup>("MailboxPopup");
            var receive = typeof(MailboxPopup).GetMethod("HandleReceivedAppRequests", BindingFlags.NonPublic | BindingFlags.Instance);
            var good = new Dictionary<string, object>
            {
                { "id", "9" }, { "message", "hi" }, { "data", "SentLife" },
                { "from", new Dictionary<string, object> { { "id", "f9" }, { "name", "Gus" } } },
            };
            // Three payloads: no data key, data that is a string, and a list holding a string, an
            // entry whose "from" is a string, and one well-formed entry.
            foreach (var data in new object[] { null, "x", new List<object> { "x", new Dictionary<string, object> { { "from", "y" } }, good } })
            {
                var result = new GraphResult();
                if (data != null)
                {
                    result.ResultDictionary["data"] = data;
                }
                receive.Invoke(popup, new object[] { result });
                Game.Wait(0.1f);
                // After the first two payloads Ann's item still shows; after the list only Gus's
                // item remains.
                Assert.Equal(new[] { Gave(data is List<object> ? "Gus" : "Ann") }, Mails());
            }
        }

        [Fact]
        public void APictureForAnotherUserIsIgnored()
        {
            Start();
            Run("friend f1 Ann SentLife", "deeplink heartReceived");
            var display = typeof(MailItem).GetMethod("DisplayProfilePic", BindingFlags.NonPublic | BindingFlags.Instance);
            // A texture for f2 is given to the item built for f1.
            display.Invoke(Game.Get<MailItem>("MailItem(Clone)"), new object[] { "f2", new Texture2D(8, 8) { name = "f2_picture" } });
            Assert.Equal("f1_picture", Game.Get<Image>("ProfileImage").sprite.name);
        }

        [Fact]
        public void TheHeartButtonSendsOnlyWhenLoggedInAndOncePerDay()
        {
            // Logged out, a heart click sends nothing.
            Start(loggedIn: false, prefs: () => LeaderboardUserInfoData.SaveDataToPref(Zed));
            Run("deeplink heartSend", "click HeartButton");
            Assert.Empty(Sent());

            FbService.instance.Login(new string[0]);
            // Two clicks in a row send only once.
            Run("click HeartButton", "click HeartButton");
            Assert.Equal(new[] { "f9:SentLife" }, Sent());
            // A day less a second passes; the engine clock is moved on rather than run frame by frame.
            var frame = typeof(EngineHost).GetField("s_frame", BindingFlags.NonPublic | BindingFlags.Static);
            // (24·3600−1)·60 = 5,183,940 frames, which is one day less one second at 60 frames a
            // second. The click right after is still blocked; after one more second of waiting, a
            // second heart goes out.
            frame.SetValue(null, (int)frame.GetValue(null) + (24 * 3600 - 1) * 60);
            Game.Click("HeartButton");
            Assert.Single(Sent());
            Game.Wait(1);
            Game.Click("HeartButton");
            Assert.Equal(2, Sent().Length);
        }

        /// <summary>
        /// A minimal graph result with no error, an empty raw result, no texture, and a dictionary
        /// the test fills in.
        /// </summary>
        class GraphResult : IGraphResult
        {
            public string Error => null;
            public string RawResult => string.Empty;
            public IDictionary<string, object> ResultDictionary { get; } = new Dictionary<string, object>();
            public Texture2D Texture => null;
        }
    }
}
