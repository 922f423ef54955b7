/*
 * Exercises the Mission tab, the timed challenge leaderboard popup and the mission popups shown at
 * session start. Challenge state comes from a static ChallengeServer and quest completion from a
 * static service. The constructor resets both, and Dispose restores the static max level that some
 * tests change. Tests drive the game through clicks and console commands. They read back UI text,
 * open popups and saved fields, using OpenLeaderboard and ClosePopupsInTurn to reach and drain
 * popups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using QuameVio.Lannodex;
using QuameVio.Popups;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Lannodex.Tests
{
    public class MissionTests : IDisposable
    {
        const string Leaderboard = "HeftysChallengeLeaderboardPopup";

        /// <summary>
        /// Captured per test instance, before any test changes the static value, so Dispose can put
        /// it back.
        /// </summary>
        readonly int m_maxLevelNumber = MaxPlayableLevel.MaxLevelNumber;

        public MissionTests()
        {
            // Stops any running challenge, goes back online and clears quest completion so each
            // test starts from the same server state.
            ChallengeServer.End();
            ChallengeServer.Offline = false;
            PapaQuestService.instance.hasCompletedQuest = false;
        }

        public void Dispose()
        {
            MaxPlayableLevel.MaxLevelNumber = m_maxLevelNumber;
        }

        [Fact]
        public void MissionPaneShowsNextLevelAndCharacterAndPlayLoadsGameplay()
        {
            // Index 3 means level 4 was completed, so the next level to play is 5.
            Game.Start(d => { d.highestLevelCompletedIndex = 3; d.missionShownId = "Pipsy"; d.lastVisitLevelIndex = 3; });
            ChallengeServer.Start("HeftysChallenge_Blurb", 2);

            Game.Click("MissionTabButton");
            Game.Wait(1);

            Assert.Equal("5", Game.Get<Text>("PlayButtonText").text);
            Assert.Equal("Pipsy", Game.Get<Image>("ObjectiveImage").sprite.name);
            Game.Click("MissionPlayButton");
            Game.Wait(0.1f);
            Assert.Equal("Level 5", Game.Get<Text>("LevelNumberText").text);
        }

        [Theory]
        [InlineData(19, 20, false, "MissionComingSoonObject", "^Coming soon!$")]
        [InlineData(19, 20, true, "HeftysChallengeObject", "^01:5\\d$")]
        public void MissionPaneWithoutMissionShowsChallengeElseComingSoon(int levelIndex, int maxLevel, bool challenge, string shown, string timer)
        {
            MaxPlayableLevel.MaxLevelNumber = maxLevel;
            Game.Start(d => d.highestLevelCompletedIndex = levelIndex);
            if (challenge)
            {
                ChallengeServer.Start("HeftysChallenge_Blurb", 2);
            }

            Game.Click("MissionTabButton");
            Game.Wait(1);

            foreach (var name in new[] { "MissionObject", "HeftysChallengeObject", "MissionComingSoonObject" })
            {
                // Exactly one of the three pane objects exists, the one named by shown.
                Assert.Equal(name == shown, Game.Find("MissionPaneView/" + name) != null);
            }
            // The timer text is checked in both cases, and for coming soon it holds the Coming
            // soon! label.
            Assert.Matches(timer, Game.Get<Text>("MissionPaneView/HeftysChallengeTimer").text);
        }

        [Fact]
        public void ChallengeLeaderboardEnablesPlayAfterScoresAndPlayStartsChallenge()
        {
            StartWithoutMissions();
            // Console commands seed the challenge and two scores: the player's own id at 120 and
            // another entry at 300.
            Player.Session.Execute("challenge HeftysChallenge_Blurb 2");
            Player.Session.Execute("challenge score " + LannodexSaveService.Instance.userId + " Me 120");
            Player.Session.Execute("challenge score f1 Ann 300");

            OpenLeaderboard(false);

            // Play is disabled on open and becomes pressable only once the scores have arrived,
            // half a second later.
            Assert.False(Game.Get<Button>(Leaderboard + "/PlayButton").interactable);
            Assert.Equal("Pop as many bubbles as you can before time runs out!", Game.Get<Text>("ChallengeObjectiveText").text);
            Game.Wait(0.5f);
            Assert.True(Game.Get<Button>(Leaderboard + "/PlayButton").interactable);
            // The player ranks second behind 300 and the row is tagged as theirs.
            Assert.Equal("2. Me 120 (you)", Game.Get<Text>("ScoreRow2").text);
            Assert.Matches("^01:5\\d$", Game.Get<Text>("ChallengeTimer").text);
            Game.Click(Leaderboard + "/PlayButton");
            Game.Wait(0.1f);
            // Index 19 makes 21 the next level, and Play starts it in challenge mode.
            Assert.Equal("Level 21 (challenge)", Game.Get<Text>("LevelNumberText").text);
        }

        [Theory]
        [InlineData(false, false)]
        [InlineData(true, false)]
        [InlineData(true, true)]
        public void ChallengeExpiryShowsEndedAndCollectOnlyWhenRewardDueAndCollectClosesIt(bool scored, bool endedBeforePlay)
        {
            StartWithoutMissions();
            // A one-unit challenge has ended once 61 seconds have passed.
            ChallengeServer.Start("HeftysChallenge_Blurb", 1);
            if (scored)
            {
                ChallengeServer.AddScore(LannodexSaveService.Instance.userId, "Me", 50);
            }
            Game.Click("MissionTabButton");
            Game.Wait(1);
            if (endedBeforePlay)
            {
                ChallengeServer.End();
            }
            Game.Click("HeftysPlayButton");

            Game.Wait(61);

            Assert.Equal("Ended 0m 0s", Game.Get<Text>("ChallengeTimer").text);
            Assert.Equal("This challenge has ended.", Game.Get<Text>("ChallengeObjectiveText").text);
            // An ended challenge with a score offers Collect instead of Play. Without a score it
            // keeps a Play button, which stays disabled.
            Assert.Equal(scored, Game.Find(Leaderboard + "/CollectButton") != null);
            var play = Game.Find(Leaderboard + "/PlayButton");
            Assert.Equal(!scored, play != null);
            Assert.False(play != null && play.GetComponent<Button>().interactable);
            if (scored)
            {
                Game.Click(Leaderboard + "/CollectButton");
                Game.Wait(0.5f);
                // Collect closes the leaderboard and leaves no popup open.
                Assert.Empty(OpenPopupNames());
            }
        }

        [Fact]
        public void VictoryFlowHomeThenCollectCloseItAndQuestIconFliesHome()
        {
            StartWithoutMissions();
            ChallengeServer.Start("HeftysChallenge_Blurb", 1);
            // A completed quest makes the victory flow animate the quest reward icon.
            PapaQuestService.instance.hasCompletedQuest = true;

            OpenLeaderboard(true);
            Game.Wait(2.5f);

            // Collect is hidden while the challenge is still running.
            Assert.Null(Game.Find(Leaderboard + "/CollectButton"));
            var icon = Game.Find(Leaderboard + "/PapasQuestRewardIcon").transform;
            // After 2.5 seconds the icon has flown onto the Home button and shrunk to zero scale,
            // and the alert badge is showing.
            Assert.True((icon.position - Game.Find(Leaderboard + "/HomeButton").transform.position).magnitude < 0.01f);
            Assert.Equal(Vector3.zero, icon.localScale);
            Assert.NotNull(Game.Find("AlertBadgeObject"));
            Game.Click(Leaderboard + "/HomeButton");
            Game.Wait(0.5f);
            Assert.Empty(OpenPopupNames());

            // Waiting 60 seconds ends the one-unit challenge. Reopening then offers only Collect,
            // with neither Home nor Play.
            Game.Wait(60);
            OpenLeaderboard(true);
            Game.Wait(0.5f);
            Assert.Null(Game.Find(Leaderboard + "/HomeButton"));
            Assert.Null(Game.Find(Leaderboard + "/PlayButton"));
            Game.Click(Leaderboard + "/CollectButton");
            Game.Wait(0.5f);
            Assert.Empty(OpenPopupNames());
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void FailedScoreFetchOpensNoInternetAndClosesLeaderboard(bool victory)
        {
            StartWithoutMissions();
            ChallengeServer.Start("HeftysChallenge_Blurb", 2);
            // Going offline after the challenge starts makes the score fetch inside the opened
            // leaderboard fail.
            ChallengeServer.Offline = true;
            OpenLeaderboard(victory);

            Game.Wait(0.5f);

            // In the victory flow the leaderboard stays open beside the no-internet popup.
            // Otherwise only the no-internet popup remains.
            Assert.Equal(victory ? new[] { Leaderboard, "NoInternetPopup" } : new[] { "NoInternetPopup" }, OpenPopupNames());
            Game.Click("NoInternetPopup/CloseButton");
            Game.Wait(0.5f);
            // Closing the no-internet popup leaves nothing open in either flow.
            Assert.Empty(OpenPopupNames());
        }

        [Fact]
        public void StartOneShortThenAtGoalShowsProgressThenFindPopup()
        {
            // Index 1 with Bloop shown and a last visit at 0 produces one progress popup, 2/3.
            Game.Start(d => { d.highestLevelCompletedIndex = 1; d.missionShownId = "Bloop"; d.lastVisitLevelIndex = 0; });
            Assert.Equal("MissionProgressPopup 2/3", string.Join(" | ", ClosePopupsInTurn()));

            Game.Save.highestLevelCompletedIndex = 2;
            LannodexSaveService.Instance.Save();
            // Saving and restarting the session replays the start logic with the new index, as a
            // fresh launch would.
            Player.Session.Start(Application.persistentDataPath);

            // Reaching the goal shows progress 3/3 and then the popup announcing the new friend
            // with Bloop's picture.
            Assert.Equal("MissionProgressPopup 3/3 | FtueOnePanelPopup A new friend is near! Bloop", string.Join(" | ", ClosePopupsInTurn()));
            // The start logic records the current index as the last visit.
            Assert.Equal(2, Game.Save.lastVisitLevelIndex);
        }

        [Theory]
        [InlineData(0, null, 0, "MissionGoalPopup Reach level 3 to find a new mivilin! Bloop", "Bloop")]
        [InlineData(2, "Bloop", 2, "MissionGoalPopup Reach level 6 to find a new mivilin! Pipsy", "Pipsy")]
        [InlineData(1, "Bloop", 1, "", "Bloop")]
        public void StartShowsExactlyOneBranch(int levelIndex, string shownId, int lastVisitIndex, string popups, string shownAfter)
        {
            Game.Start(d => { d.highestLevelCompletedIndex = levelIndex; d.missionShownId = shownId; d.lastVisitLevelIndex = lastVisitIndex; });

            Assert.Equal(popups, string.Join(" | ", ClosePopupsInTurn()));
            Assert.Equal(shownAfter, Game.Save.missionShownId);
            Assert.Equal(levelIndex, Game.Save.lastVisitLevelIndex);
        }

        /// <summary>
        /// The challenge tests start here so that the mission pane shows the challenge play button
        /// they click.
        /// </summary>
        static void StartWithoutMissions()
        {
            Game.Start(d => d.highestLevelCompletedIndex = 19);
        }

        static void OpenLeaderboard(bool victory)
        {
            // The victory flow opens the popup directly through the console command, whose reply
            // must be empty. The other flow reaches it through the pane's challenge button.
            if (victory)
            {
                Assert.Equal(string.Empty, Player.Session.Execute("open " + Leaderboard));
                return;
            }
            Game.Click("MissionTabButton");
            Game.Wait(1);
            Game.Click("HeftysPlayButton");
        }

        static List<string> OpenPopupNames()
        {
            return NewPopupService.Instance.OpenPopups.Select(p => p.name).ToList();
        }

        /// <summary>
        /// Each popup the start opens, front first: its name, first text and picture; then closes it.
        /// </summary>
        static List<string> ClosePopupsInTurn()
        {
            var shown = new List<string>();
            // Waits half a second before each read so the next popup can open. It stops when none
            // are open, or after four entries so a popup that keeps reopening cannot loop forever.
            for (Game.Wait(0.5f); NewPopupService.Instance.OpenPopups.Count > 0 && shown.Count < 4; Game.Wait(0.5f))
            {
                var popup = NewPopupService.Instance.OpenPopups[0];
                var image = popup.GetComponentsInChildren<Image>().FirstOrDefault(i => i.sprite != null);
                // Each entry is the popup name, its first Text, and the first non-null sprite name
                // when there is one.
                shown.Add(popup.name + " " + popup.GetComponentInChildren<Text>().text + (image != null ? " " + image.sprite.name : string.Empty));
                // One-panel FTUE popups are dismissed with their Okay button. All other popups are
                // dismissed with their CloseButton.
                Game.Click(popup is FtueOnePanelPopup ? "OkayButton" : popup.name + "/CloseButton");
            }
            return shown;
        }
    }
}
