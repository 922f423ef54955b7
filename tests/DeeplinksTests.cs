/*
 * Drives deeplink strings through the session's "deeplink" console command against a freshly
 * started game, then checks which popup opened, the coins and boosters in the save, the pending
 * reward kept in PlayerPrefs, and the URLs handed to Application. Most tests first switch scene,
 * because the same link answers with a different popup in the collection and in gameplay. Each
 * test gets its own data folder from Game.Start, so saves and preferences never leak between
 * tests.
 */
using System;
using System.IO;
using System.Linq;
using Facebook.Unity;
using Player;
using QuameVio.Lannodex;
using Sony;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Lannodex.Tests
{
    public class DeeplinksTests
    {
        /// <summary>
        /// PlayerPrefs key under which a bought reward waits until it is granted; it must remain
        /// only when the purchase was not paid.
        /// </summary>
        const string GemsId = "com.sonypicturestelevision.smurfslostvillage.gems";
        const string PendingKey = "deepRewards_" + GemsId;

        /// <summary>
        /// Links go through the console command line, the same entry point a typed deeplink uses.
        /// </summary>
        static void Link(string link)
        {
            Session.Execute("deeplink " + link);
        }

        static string Message(string popup)
        {
            return Game.Get<Text>(popup + "/Message").text;
        }

        [Theory]
        [InlineData("Collection", false, "PurchaseFailedPopup")]
        [InlineData("LannodexGameplay", false, "PurchaseFailedPopup")]
        [InlineData("Collection", true, "PurchaseSuccessPopup")]
        [InlineData("LannodexGameplay", true, "BoosterGrantedPopup")]
        public void PurchaseOpensThePopupOfTheAnswerAndAPaidOneGrantsSavesAndClearsThePendingReward(string scene, bool paid, string popup)
        {
            string dir = Game.Start();
            Session.Execute("scene " + scene);
            // The purchase answer is set before the link runs; the finally block puts it back to
            // unpaid even if the link throws, so later tests do not inherit a paid answer.
            DeeplinkPurchasing.AnswerPaidForTest(paid);
            try
            {
                Link("iap-gems-100");
            }
            finally
            {
                DeeplinkPurchasing.AnswerPaidForTest(false);
            }

            Assert.NotNull(Game.Find(popup));
            // Paid: 100 coins, save.json written with them, pending key removed and no reward
            // amount left. Unpaid: 0 coins, no such save, the key kept and 100 still pending.
            Assert.Equal(paid ? 100 : 0, Game.Save.coins);
            string file = Path.Combine(dir, "save.json");
            // Matching "\"coins\":100" depends on the save being written without spaces.
            Assert.Equal(paid, File.Exists(file) && File.ReadAllText(file).Contains("\"coins\":100"));
            Assert.Equal(!paid, PlayerPrefs.HasKey(PendingKey));
            Assert.Equal(paid ? (int?)null : 100, Deeplinks.GetRewardAmount(GemsId));
        }

        [Theory]
        [InlineData("Collection", "PurchaseSuccessPopup", "+50")]
        [InlineData("LannodexGameplay", "BoosterGrantedPopup", "CoinsSingle x50")]
        public void GrantCoinsAddsAndShowsThemAndOpensTheUrlAndABadAmountOnlyWarns(string scene, string popup, string message)
        {
            Game.Start();
            Session.Execute("scene " + scene);

            // Only the collection case first tries an amount that is not a number: it grants
            // nothing, logs the parse warning and opens no popup.
            if (scene == "Collection")
            {
                Link("grantCoins-lots-https://example.com/a");
                Assert.Equal(0, Game.Save.coins);
                Assert.Contains(EngineHost.Log, l => l.Contains("Cannot parse IAM reward amount."));
                Assert.Null(Game.Find(popup));
            }

            // The URL after the amount is opened once the coins are granted.
            Link("grantCoins-50-https://example.com/news");
            Assert.Equal(50, Game.Save.coins);
            // Collection shows "+50", gameplay shows "CoinsSingle x50".
            Assert.Equal(message, Message(popup));
            Assert.Equal("https://example.com/news", Application.OpenedUrls.Last());
        }

        [Fact]
        public void GrantBoosterGrantsAKnownBoosterAndAnUnknownNameWarnsAndGrantsNothing()
        {
            Game.Start();
            Session.Execute("scene LannodexGameplay");

            // An unknown booster name stops before any grant, so neither the popup nor the URL
            // appears.
            Link("grantBooster-bogus-3-https://example.com/b");
            Assert.Contains(EngineHost.Log, l => l.Contains("Cannot parse IAM reward type."));
            Assert.Null(Game.Find("BoosterGrantedPopup"));
            Assert.Empty(Application.OpenedUrls);

            // "superFill" in the link maps to BoosterType.SuperFill, shown as "SuperFill x2".
            Link("grantBooster-superFill-2-https://example.com/b");
            Assert.Equal(2, Game.Save.boosterInventory.GetQuantity(BoosterType.SuperFill));
            Assert.Equal("SuperFill x2", Message("BoosterGrantedPopup"));
            Assert.Equal("https://example.com/b", Application.OpenedUrls.Last());
        }

        [Fact]
        public void ConnectFacebookWithAnAmountGrantsItOnceOnLoginSuccess()
        {
            // Resetting the Facebook graph and making a new FbService keeps login state from
            // another test out of this one; the reset is repeated at the end.
            FacebookGraph.Reset();
            FbService.instance = new FbService();
            Game.Start();

            Link("connectFacebook-20");
            Assert.Equal(20, Game.Save.coins);
            Assert.Equal("+20", Message("PurchaseSuccessPopup"));

            // A second connect without an amount adds nothing, so coins stay at 20.
            Link("connectFacebook");
            Assert.Equal(20, Game.Save.coins);
            FacebookGraph.Reset();
        }

        [Theory]
        [InlineData("Collection", "showSettings", "SettingsPopup")]
        [InlineData("Collection", "showShop", "CoinShopPopup")]
        [InlineData("LannodexGameplay", "showShop", "CoinShopPopup")]
        public void SavedLinkCompletesOnlyWhenItsPopupCloses(string scene, string link, string popup)
        {
            Game.Start();
            Session.Execute("scene " + scene);
            bool done = false;

            // The callback may run only after the popup the saved link opened is closed, not when
            // it opens.
            Deeplinks.savedDeeplink = link;
            Deeplinks.ProcessSavedDeeplink(() => done = true);
            // One second of engine time lets the popup finish opening.
            Game.Wait(1);
            Assert.NotNull(Game.Find(popup));
            Assert.False(done);

            Game.Click(popup + "/CloseButton");
            Game.Wait(1);
            Assert.Null(Game.Find(popup));
            Assert.True(done);
        }

        [Theory]
        [InlineData("heartSend", "LannodexLeaderboardUserInfoPopup")]
        [InlineData("heartReceived", "MailboxPopup")]
        [InlineData("papaQuest", "QuestPopup")]
        [InlineData("levelsChallenge", "SeasonalEventPopup")]
        [InlineData("saleIAM", "SalePopup")]
        [InlineData("tabLocations", "LocationsPaneView")]
        [InlineData("tabMissions", "MissionPaneView")]
        public void LinkOpensWhatItNames(string link, string shown)
        {
            Game.Start();

            Link(link);
            Game.Wait(1);

            Assert.NotNull(Game.Find(shown));
        }

        [Theory]
        [InlineData("startLevel", "Level 2")]
        [InlineData("minimap", "Level 2 (minimap)")]
        [InlineData("heftysChallenge", "Level 2 (challenge)")]
        public void LevelLinkStartsItsLevelInTheGameplayScene(string link, string text)
        {
            // Each level link starts level 2, and the level text marks minimap and challenge
            // levels.
            Game.Start();

            Link(link);
            // A tenth of a second is enough for the gameplay scene to load and show the level
            // text.
            Game.Wait(0.1f);

            Assert.Equal(text, Game.Get<Text>("LevelNumberText").text);
        }

        [Theory]
        [InlineData("showAppStore", "https://play.google.com/store/apps/details?id=com.sonypicturestelevision.smurfslostvillage")]
        [InlineData("showMoreGames", "https://play.google.com/store/apps/developer?id=Sony+Pictures+Television")]
        public void StoreLinkOpensItsPage(string link, string url)
        {
            Game.Start();

            Link(link);

            // Single also proves exactly one URL was opened.
            Assert.Equal(url, Application.OpenedUrls.Single());
        }

        [Fact]
        public void EmailSupportOpensAMailtoWithTheEscapedSubjectAndTheDetailsLines()
        {
            FacebookGraph.Reset();
            Game.Start();

            Link("emailSupport");

            // With the Facebook graph reset, the body reports "(Not Logged In)"; the user ID and
            // client version come from the running game.
            string body = "Add any additional details of the issue here\n\nDevice ID: standin-device-0001\nUser ID: " + LannodexSaveService.Instance.userId
                + "\nFacebook ID: (Not Logged In)\nDevice Version: Stand-in Device\nClient Version: " + CurrentBundleVersion.version + "\nOS: Stand-in OS 1.0";
            // Uri.EscapeDataString escapes parentheses as %28 and %29, but the expected link keeps
            // them literal, so they are turned back.
            Assert.Equal("mailto:gamesupport@helpdesk.example?subject=Lannodex&body=" + Uri.EscapeDataString(body).Replace("%28", "(").Replace("%29", ")"),
                Application.OpenedUrls.Single());
        }
    }
}
