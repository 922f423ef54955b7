/*
 * Turns one parsed command into calls on the game's services, playing the part of outside events.
 * Execute switches on the first word. A link is stored and processed, then one EngineHost frame
 * runs before the result is reported. A friend request goes to the social graph, challenge
 * subcommands go to the challenge server, and open looks up a popup by name, sets it up according
 * to its type and opens it. For the daily gift award, OpenAward attaches four event handlers that
 * remove themselves when the popup closes.
 */
using System;
using System.Globalization;
using System.Linq;
using QuameVio.BubbleShooter;
using QuameVio.ExampleProject;
using QuameVio.Lannodex;
using QuameVio.Popups;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The commands that play the outside world: the OS opening a link, a dialog opened with the
    /// set-up call of its future caller, a friend's request, the challenge server.
    /// </summary>
    public static class Commands
    {
        /// <summary>
        /// words holds the split words of the line, and rest holds the text after the command word,
        /// which the deeplink case takes whole. The returned string is written to the output as is,
        /// and an empty string writes nothing.
        /// </summary>
        public static string Execute(string[] words, string rest)
        {
            switch (words[0])
            {
                case "deeplink":
                    // done is set only by the completion callback. It is checked after the frame
                    // below, so a callback raised during processing or during that frame reports
                    // "deeplink done", and any other case reports "deeplink waiting".
                    bool done = false;
                    Sony.Deeplinks.savedDeeplink = rest;
                    try
                    {
                        Sony.Deeplinks.ProcessSavedDeeplink(() => done = true);
                    }
                    catch (Exception e)
                    {
                        // As Unity does with an exception in the link's handler: logged, the game goes on.
                        Debug.LogException(e);
                    }
                    // This runs even when processing threw and the exception was only logged.
                    EngineHost.Frame();
                    return done ? "deeplink done\n" : "deeplink waiting\n";
                case "friend":
                    // ElementAtOrDefault yields null for missing words, so a bare "friend" sends
                    // three nulls along with the fixed message.
                    Facebook.Unity.FacebookGraph.AddFriendRequest(words.ElementAtOrDefault(1), words.ElementAtOrDefault(2), words.ElementAtOrDefault(3), "Here is a heart");
                    return string.Empty;
                case "challenge":
                    return Challenge(words);
                case "open":
                    return Open(words);
                default:
                    return "unknown command: " + words[0] + "\n";
            }
        }

        /// <summary>
        /// words[1] selects the subcommand. Any word other than end, offline, online and score is
        /// taken as a challenge name followed by a duration. For example, "challenge weekly 2.5"
        /// calls Start("weekly", 2.5f); the invariant culture means "2.5" parses the same on every
        /// system locale.
        /// </summary>
        static string Challenge(string[] words)
        {
            switch (words[1])
            {
                case "end":
                    GameServer.ChallengeServer.End();
                    break;
                case "offline":
                    GameServer.ChallengeServer.Offline = true;
                    break;
                case "online":
                    GameServer.ChallengeServer.Offline = false;
                    break;
                case "score":
                    // The score form is "challenge score A B N": two string arguments, then an
                    // integer.
                    GameServer.ChallengeServer.AddScore(words[2], words[3], int.Parse(words[4]));
                    break;
                default:
                    GameServer.ChallengeServer.Start(words[1], float.Parse(words[2], CultureInfo.InvariantCulture));
                    break;
            }
            return string.Empty;
        }

        /// <summary>
        /// Does what each dialog's future caller would: the set-up call with the given values,
        /// the listeners, then the popup service opens it.
        /// </summary>
        static string Open(string[] words)
        {
            var popup = NewPopupService.Instance.GetPopup<AnimatorPopup>(words[1]);
            if (popup == null)
            {
                return "cannot open " + words[1] + "\n";
            }
            switch (popup)
            {
                case DailyGiftCalendarPopup calendar:
                    // The projector flag is true only when a fourth word exists and is exactly
                    // "projector". For example, "open DailyGiftCalendarPopup 3 projector" sets day
                    // 3 with the projector unlocked, and the same command without "projector" sets
                    // day 3 with it locked.
                    calendar.isProjectorUnlocked = words.Length > 3 && words[3] == "projector";
                    calendar.dailyGiftDay = int.Parse(words[2]);
                    break;
                case DailyGiftAwardPopup award:
                    OpenAward(award, words);
                    break;
                case UnlimitedHeartsPopup hearts:
                    // The minutes are added before Init, so the popup is set up from the heart
                    // service after the increase.
                    HeartService.Instance.AddUnlimitedMinutes(int.Parse(words[2]));
                    hearts.Init(HeartService.Instance);
                    break;
                case MissionGoalPopup goal:
                    goal.SetGoalLevel(int.Parse(words[2]));
                    break;
                case MinimapLoseProgressWarningPopup minimap:
                    minimap.SetNumberOfLevelsToGo(int.Parse(words[2]));
                    break;
                case HeftysChallengeLeaderboardPopup leaderboard:
                    // The end of a won challenge level: the victory flow, Home and Collect close it.
                    leaderboard.InitPopup(ActiveChallengeData.challengeData != null ? new ActiveChallengeData() : null, LannodexSaveService.Instance.userId, true);
                    // Removing each handler before adding it keeps a single subscription, even
                    // when this popup is opened more than once.
                    leaderboard.HomeButtonClickedEvent -= CloseLeaderboard;
                    leaderboard.HomeButtonClickedEvent += CloseLeaderboard;
                    leaderboard.CollectButtonClickedEvent -= CloseLeaderboard;
                    leaderboard.CollectButtonClickedEvent += CloseLeaderboard;
                    break;
                case FtueOnePanelPopup onePanel:
                    onePanel.InitPopup(new Ftue { titleId = "FindMivilin_Title", textId = "FindMivilin_Text" });
                    break;
            }
            // A popup matching none of the cases is opened without any set-up.
            NewPopupService.Instance.OpenPopup(popup);
            return string.Empty;
        }

        static void CloseLeaderboard()
        {
            // The popup is looked up again by name, so this handler needs no captured reference.
            NewPopupService.Instance.ClosePopup(NewPopupService.Instance.GetPopup<AnimatorPopup>("HeftysChallengeLeaderboardPopup"));
        }

        /// <summary>
        /// BOX BOOSTER QTY [NPCID] [DAY]: opening the box grants the reward, confirming a
        /// character unlocks it in the save; close and cancel close the popup.
        /// </summary>
        static void OpenAward(DailyGiftAwardPopup award, string[] words)
        {
            // The word layout is: words[2] box type, words[3] booster, words[4] quantity, an
            // optional NPC ID in words[5], and an optional trailing integer day. For "open
            // DailyGiftAwardPopup <box> <booster> 50 npcA 3" (seven words), the last word parses
            // to day 3, and since 7 > 6 the NPC ID is npcA.
            var reward = new BoosterReward { booster = Enum.Parse<BoosterType>(words[3]), quantity = int.Parse(words[4]) };
            int day = 0;
            bool hasDay = words.Length > 5 && int.TryParse(words[words.Length - 1], out day);
            // With six words and an integer last word, that word is taken as the day, not as an
            // NPC ID, so NPCID is null.
            reward.NPCID = words.Length > (hasDay ? 6 : 5) ? words[5] : null;
            award.UpdatePopupData(Enum.Parse<PrizeBoxType>(words[2]), new RewardData { boosters = new[] { reward } }, hasDay ? day : (int?)null);

            Action open = () => Grant(reward);
            // close starts as null so the unlock lambda can capture it. It is assigned before any
            // handler is attached, so it is set by the time an event can fire.
            Action close = null;
            Action<string, CollectNpcAnimController> unlock = (npcId, anim) =>
            {
                // The Contains check keeps the unlocked list free of duplicates, and the save runs
                // either way.
                if (!LannodexSaveService.Instance.playerData.unlockedNPCs.Contains(npcId))
                {
                    LannodexSaveService.Instance.playerData.unlockedNPCs.Add(npcId);
                }
                LannodexSaveService.Instance.Save();
                // The animation object handed in by the event is destroyed before the popup
                // closes.
                UnityEngine.Object.Destroy(anim.gameObject);
                close();
            };
            // close detaches all four handlers, then closes the popup. This means the handlers
            // from one Open call never fire for a later one.
            close = () =>
            {
                award.OpenEvent -= open;
                award.CloseEvent -= close;
                award.CancelEvent -= close;
                award.UnlockNPCEvent -= unlock;
                NewPopupService.Instance.ClosePopup(award);
            };
            award.OpenEvent += open;
            award.CloseEvent += close;
            award.CancelEvent += close;
            award.UnlockNPCEvent += unlock;
        }

        /// <summary>
        /// CoinsSingle goes through both calls, AddCoins and GrantBooster. NPCUnlock grants nothing
        /// here, because its unlock comes through UnlockNPCEvent. Every other booster goes only to
        /// GrantBooster.
        /// </summary>
        static void Grant(BoosterReward reward)
        {
            if (reward.booster == BoosterType.CoinsSingle)
            {
                MivilinInventory.AddCoins(reward.quantity, CoinEffector.GIFTIAM);
            }
            if (reward.booster != BoosterType.NPCUnlock)
            {
                HudPopups.GrantBooster(reward.booster, reward.quantity);
            }
        }
    }
}
