/*
 * Tests the daily gift award and calendar, the booster HUD in gameplay, the unlimited hearts timer
 * and small dialogs, mostly opened through the session's "open" console command with their
 * arguments. Start clears any popup the game opened on launch and empties the analytics list, so
 * each test sees only its own dialogs and events. Engine time is advanced with Game.Wait so intro
 * and outro animations finish before buttons are clicked or popups are checked.
 */
using System;
using System.Linq;
using Player;
using QuameVio.BubbleShooter;
using QuameVio.ExampleProject;
using QuameVio.Lannodex;
using QuameVio.Popups;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Lannodex.Tests
{
    public class GiftsAndDialogsTests
    {
        /// <summary>
        /// Same order as the quantity and lock arrays asserted in the HUD tests.
        /// </summary>
        static readonly string[] Boosters = { "AimlineButton", "QueueExtendButton", "SuperFillButton", "MoreBubblesButton" };

        // The collection starts with no dialog open and no analytics recorded.
        static void Start(Action<LannodexPlayerData> setup = null)
        {
            Game.Start(setup);
            NewPopupService.Instance.CloseAllPopups();
            // Lets the closed popups finish their outro before the test begins.
            Game.Wait(0.5f);
            Sony.Analytics.Events.Clear();
        }

        static void Run(string line)
        {
            // Any output from the command fails the test and shows that output.
            Assert.Equal(string.Empty, Session.Execute(line));
        }

        static string TextOf(string name)
        {
            return Game.Get<Text>(name).text;
        }

        [Fact]
        public void DailyGiftAwardShowsTheBoxAndRewardAndOpensThenConfirms()
        {
            Start();

            // Gold sets the animator's Gift to 3 and Bronze to 1; 2 hours of unlimited hearts read
            // "+2h"; the last argument, 4, is reported as day5 in analytics.
            Run("open DailyGiftAwardPopup Gold UnlimitedHearts 2 4");
            Game.Wait(0.5f);
            Assert.Equal(3, Game.Get<Animator>("DailyGiftAwardPopup").GetInteger("Gift"));
            Assert.Equal("UnlimitedHearts", Game.Get<Image>("GiftImage").sprite.name);
            Assert.Equal("+2h", TextOf("BoosterQuantityText"));
            // The confirm button only appears after the box is opened.
            Assert.Null(Game.Find("DailyGiftAwardPopup/ConfirmButton"));

            Game.Click("OpenButton");
            Assert.True(HeartService.Instance.unlimitedHeartsActive);
            Assert.Contains("PlayOneShot GiftOpen", EngineHost.Log);
            Game.Click("DailyGiftAwardPopup/ConfirmButton");
            Game.Wait(0.5f);

            Assert.Null(Game.Find("DailyGiftAwardPopup"));
            // Exactly these two events, in this order, and no others.
            Assert.Equal(new[] { "Basic_Event dailyGiftAwarded_day5", "Basic_Event dailyGiftAccepted" }, Sony.Analytics.Events);
        }

        [Theory]
        [InlineData("1", 1)]
        [InlineData("7 projector", 7)]
        [InlineData("9", 2)]
        public void CalendarShowsTheClaimedDaysAndPopsTheCurrentOne(string args, int current)
        {
            Start();

            Run("open DailyGiftCalendarPopup " + args);

            string[] days = { "One", "Two", "Three", "Four", "Five", "Six", "Seven" };
            for (int i = 0; i < days.Length; i++)
            {
                // Days before the current one are claimed, and so is the current day itself, as i
                // runs from zero.
                Assert.Equal(i < current, Game.Find("Day" + days[i] + "Images/Claimed") != null);
            }
            var popped = Game.Find("Day" + days[current - 1] + "Images/Current").transform;
            // The current day's marker starts at scale 0 and has grown to 1 after 1.1 seconds.
            Assert.Equal(0f, popped.localScale.x);
            Game.Wait(1.1f);
            Assert.Equal(1f, popped.localScale.x);
            // A "projector" suffix shows the seventh-day projector gift instead of the Lily one.
            bool projector = args.EndsWith("projector");
            Assert.Equal(projector, Game.Find("Gift7Object") != null);
            Assert.Equal(!projector, Game.Find("MivilinLilyGift7Object") != null);
        }

        [Theory]
        [InlineData(1, "")]
        [InlineData(3, "3")]
        public void AwardShowsTheQuantityOnlyAboveOne(int quantity, string shown)
        {
            Start();

            Run("open DailyGiftAwardPopup Bronze Aimline " + quantity);
            Game.Wait(0.5f);

            Assert.Equal(1, Game.Get<Animator>("DailyGiftAwardPopup").GetInteger("Gift"));
            Assert.Equal(shown, TextOf("BoosterQuantityText"));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CharacterRewardLoadsItsAnimationAndConfirmHandsItOnOnce(bool unlockedBefore)
        {
            // Setup runs before the session starts, so Lily may already be unlocked; either way
            // the list must end as just "Lily", with no duplicate.
            Start(s => { if (unlockedBefore) s.unlockedNPCs.Add("Lily"); });

            Run("open DailyGiftAwardPopup Silver NPCUnlock 1 Lily");
            Game.Wait(0.5f);
            // A character reward hides the sprite and places a copy of Lily's prefab under
            // GiftImage instead.
            Assert.False(Game.Get<Image>("GiftImage").enabled);
            Assert.Equal(string.Empty, TextOf("BoosterQuantityText"));
            Assert.NotNull(Game.Find("GiftImage/Lily(Clone)"));

            Game.Click("OpenButton");
            Game.Click("DailyGiftAwardPopup/ConfirmButton");
            Game.Wait(0.5f);

            Assert.Equal(new[] { "Lily" }, Game.Save.unlockedNPCs);
            Assert.Null(Game.Find("DailyGiftAwardPopup"));
            Assert.Contains("MivilinUnlocked_Event Lily", Sony.Analytics.Events);
        }

        [Fact]
        public void BoosterHudShowsCountsAndLocksAndTapsSwitchOwnedBoosters()
        {
            Start(s =>
            {
                // With level index 6 and two More Bubbles owned, quantities read 0, 0, 0, 2 and
                // only Queue Extend and Super Fill are locked.
                s.highestLevelCompletedIndex = 6;
                s.boosterInventory.Add(BoosterType.MoreBubbles, 2);
            });
            Session.Execute("deeplink startLevel");
            Game.Wait(0.1f);

            Assert.Equal(new[] { "0", "0", "0", "2" }, Boosters.Select(b => TextOf(b + "/QuantityText")));
            Assert.Equal(new[] { false, true, true, false }, Boosters.Select(b => Game.Find(b + "/LockedObject") != null));

            // Tapping an owned booster turns it on; tapping Aimline with none owned does not turn
            // it on.
            Game.Click("MoreBubblesButton");
            Game.Click("AimlineButton");
            Assert.NotNull(Game.Find("MoreBubblesButton/ActiveObject"));
            Assert.Null(Game.Find("AimlineButton/ActiveObject"));

            // A granted booster updates the HUD count without reopening the level, and then
            // toggles on and off.
            Session.Execute("deeplink grantBooster-aimLine-3");
            Assert.Equal("3", TextOf("AimlineButton/QuantityText"));
            Game.Click("AimlineButton");
            Assert.NotNull(Game.Find("AimlineButton/ActiveObject"));
            Game.Click("AimlineButton");
            Assert.Null(Game.Find("AimlineButton/ActiveObject"));
        }

        [Fact]
        public void BoostersNeverLockOnAMinimapLevel()
        {
            Start();

            Session.Execute("deeplink minimap");
            Game.Wait(0.1f);

            // No lock object may appear on any booster.
            Assert.Empty(Boosters.Where(b => Game.Find(b + "/LockedObject") != null));
        }

        [Fact]
        public void RememberedTogglesTurnOnOnlyAndOnlyOnceAndEnforcedOnesStayOn()
        {
            Start(s =>
            {
                s.highestLevelCompletedIndex = 20;
                s.boosterInventory.Add(BoosterType.Aimline, 1);
                s.boosterInventory.Add(BoosterType.MoreBubbles, 1);
            });
            Session.Execute("deeplink startLevel");
            Game.Wait(0.1f);
            var hud = Game.Get<LevelInfoBoosterHud>("LevelInfoBoosterHud");

            Game.Click("AimlineButton");
            // Remembers Aimline as on; it is then turned off and More Bubbles turned on.
            hud.RememberToggles();
            Game.Click("AimlineButton");
            Game.Click("MoreBubblesButton");
            // Consuming turns remembered boosters back on but leaves others as they are, so both
            // end on.
            hud.ConsumeRememberedToggles();
            Assert.True(hud.aimlineIsOn);
            Assert.True(hud.moreBubblesIsOn);

            Game.Click("AimlineButton");
            // The remembered toggles were used up, so Aimline stays off this time.
            hud.ConsumeRememberedToggles();
            Assert.False(hud.aimlineIsOn);

            hud.EnforceActiveSuperFill();
            // Once Super Fill is enforced its button can no longer be clicked, and it stays on.
            Assert.False(Session.Click("SuperFillButton"));
            Assert.True(hud.superFillIsOn);
        }

        [Fact]
        public void UnlimitedHeartsCountDownAndCloseWhenTheyEnd()
        {
            Start();

            // The first reading after half a second is 24:59:59, which fits 25 hours, 1500
            // minutes, minus that half second.
            Run("open UnlimitedHeartsPopup 1500");
            Game.Wait(0.5f);
            Assert.Equal("24:59:59", TextOf("TimerText"));
            // Moving the saved end back 24 hours leaves under an hour, which is shown as minutes
            // and seconds: 59:58.
            Game.Save.unlimitedHeartsEnd -= TimeSpan.FromHours(24).Ticks;
            Game.Wait(1);
            Assert.Equal("59:58", TextOf("TimerText"));
            // An hour later the time is over and the popup closes itself.
            Game.Wait(3600);

            Assert.Null(Game.Find("UnlimitedHeartsPopup"));
        }

        [Fact]
        public void EndedUnlimitedHeartsShowZeroAndWaitForTheIntroBeforeClosing()
        {
            Start();

            Run("open UnlimitedHeartsPopup 0");
            Game.Wait(0.1f);
            // With nothing left the timer reads 00:00, yet the popup stays open until its intro
            // ends.
            Assert.Equal("00:00", TextOf("TimerText"));
            Assert.NotEmpty(NewPopupService.Instance.OpenPopups);
            Game.Wait(0.5f);

            Assert.Null(Game.Find("UnlimitedHeartsPopup"));
        }

        [Fact]
        public void SmallDialogsShowTheirValuesAndTheirButtonsClose()
        {
            Start();

            // Each case: the open command, the text object to check or null to skip, its expected
            // text, and the button that must close the popup; ExtraClosePopup appears twice to try
            // both of its close buttons.
            var cases = new[]
            {
                new[] { "MissionGoalPopup 12", "MissionTextLocalizer", "Reach level 12 to find a new mivilin!", "MissionGoalPopup/ConfirmButton" },
                new[] { "MinimapLoseProgressWarningPopup 3", "MessageTextLocalizer", "Only 3 levels to go! Leave now and lose your progress?", "MinimapLoseProgressWarningPopup/CancelButton" },
                new[] { "FtueOnePanelPopup", "TitleText", "A new friend is near!", "OkayButton" },
                new[] { "LoseHeartWarningPopup", null, null, "GoBackButton" },
                new[] { "ExitPopup", null, null, "ExitPopup/CancelButton" },
                new[] { "ExtraClosePopup", null, null, "ExtraCloseButton" },
                new[] { "ExtraClosePopup", null, null, "OtherCloseButton" },
            };
            foreach (var c in cases)
            {
                Run("open " + c[0]);
                Game.Wait(0.5f);
                if (c[1] != null)
                {
                    Assert.Equal(c[2], TextOf(c[1]));
                }
                Game.Click(c[3]);
                Game.Wait(0.5f);
                // Nothing may stay open, so each case starts from an empty screen.
                Assert.Empty(NewPopupService.Instance.OpenPopups);
            }
        }

        [Theory]
        [InlineData("MissionGoalPopup", "MissionTextLocalizer")]
        [InlineData("MinimapLoseProgressWarningPopup", "MessageTextLocalizer")]
        public void NumberReplacesTheMarkAgainOnASecondOpening(string popup, string text)
        {
            Start();

            // Opening again with 9 after 4 must put 9 in the text, so the number cannot stay stuck
            // at the first value.
            foreach (var number in new[] { "4", "9" })
            {
                Run("open " + popup + " " + number);
                Assert.Contains(" " + number + " ", TextOf(text));
                Game.Click(popup + "/CloseButton");
                Game.Wait(0.5f);
            }
        }

        [Fact]
        public void DimPopupClearsIsOnWhenItsOutroStarts()
        {
            Start();
            // isOn is not public on AnimatorPopup, so it is read by reflection.
            var isOn = typeof(AnimatorPopup).GetProperty("isOn", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

            Run("open DimPopup");
            Game.Wait(0.5f);
            var dim = Game.Get<DimPopup>("DimPopup");
            Assert.True((bool)isOn.GetValue(dim));
            NewPopupService.Instance.ClosePopup(dim);

            // Checked right after ClosePopup with no wait: isOn is already false while the object
            // is still active, so the outro has started but not finished.
            Assert.False((bool)isOn.GetValue(dim));
            Assert.True(dim.gameObject.activeSelf);
        }
    }
}
