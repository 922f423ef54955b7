/*
 * Builds the popup service and each popup under it. Popup<T> parents every popup to s_popups,
 * which BuildPopups sets from the new service before any popup is made. Popup<T> gives each popup
 * the close, confirm or cancel buttons its type matches, and the per-popup code adds the rest. The
 * daily gift, challenge and social builders follow the same pattern, and eleven named popups get
 * only a close button and a Message label.
 */
using QuameVio.BubbleShooter;
using QuameVio.Lannodex;
using QuameVio.Popups;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// This is the parent for every popup. It is reset each time BuildPopups runs, and both
        /// scenes call BuildPopups, so each build gets its own service.
        /// </summary>
        static Transform s_popups;

        /// <summary>
        /// Every popup is a child of the popup service under the name it is looked up by.
        /// </summary>
        static void BuildPopups(MivilinDatabase mivilinDb, IconDatabase iconDb)
        {
            var service = Add<NewPopupService>("Popups", null);
            s_popups = service.transform;

            var store = Popup<FtueStoreMivilinPopUp>("FtueStoreMivilinPopUp");
            Set(store, "m_okayButton", Button("OkayButton", store.transform));
            // The lookup string is what Commands.Open and GetPopup match, not the type name, so
            // commands must spell the name exactly as given here.
            var place = Popup<FtuePlaceMivilinPopup>("FtuePlaceMivilinPopUp");
            Set(place, "m_okayButton", Button("OkayButton", place.transform));

            var goal = Popup<MissionGoalPopup>("MissionGoalPopup");
            Set(goal, "m_missionTextLocalizer", Localized("MissionTextLocalizer", goal.transform, "MissionGoal_Text"));
            Set(goal, "m_rewardImage", Add<Image>("RewardImage", goal.transform));
            var minimap = Popup<MinimapLoseProgressWarningPopup>("MinimapLoseProgressWarningPopup");
            Set(minimap, "m_messageTextLocalizer", Localized("MessageTextLocalizer", minimap.transform, "MinimapLoseProgress_Text"));
            var loseHeart = Popup<LoseHeartWarningPopup>("LoseHeartWarningPopup");
            // The go-back button goes into a public field, not through Set.
            loseHeart.m_goBackButton = Button("GoBackButton", loseHeart.transform);
            Popup<ExitPopup>("ExitPopup");
            var extra = Popup<ExtraClosePopup>("ExtraClosePopup");
            Set(extra, "m_closeButtons", new[] { Button("ExtraCloseButton", extra.transform), Button("OtherCloseButton", extra.transform) });
            Popup<DimPopup>("DimPopup");

            var onePanel = Popup<FtueOnePanelPopup>("FtueOnePanelPopup");
            // The initializer and the popup are given references to each other: m_popup on the
            // initializer, m_ftueInitializer on the popup.
            var initializer = Add<FtueInitializer>("FtueInitializer", onePanel.transform);
            Set(initializer, "m_titleText", Label("TitleText", initializer.transform));
            Set(initializer, "m_bodyText", Label("BodyText", initializer.transform));
            Set(initializer, "m_image", Add<Image>("Image", initializer.transform));
            Set(initializer, "m_okayButton", Button("OkayButton", initializer.transform));
            Set(initializer, "m_popup", onePanel);
            Set(onePanel, "m_ftueInitializer", initializer);

            // The type is written with its full namespace.
            var hearts = Popup<QuameVio.Lannodex.UnlimitedHeartsPopup>("UnlimitedHeartsPopup");
            Set(hearts, "m_timerText", Label("TimerText", hearts.transform));

            BuildDailyGiftPopups(mivilinDb, iconDb);
            BuildChallengePopups();
            BuildSocialPopups();
            // Each of these names becomes a ClosePopup. Popup<T> gives it its close button, and
            // this loop adds a Message label.
            foreach (var name in new[] { "MissionProgressPopup", "NoInternetPopup", "PurchaseSuccessPopup", "PurchaseFailedPopup", "BoosterGrantedPopup",
                "CoinShopPopup", "SettingsPopup", "QuestPopup", "MinimapEventPopup", "SeasonalEventPopup", "SalePopup" })
            {
                Label("Message", Popup<ClosePopup>(name).transform);
            }
        }

        /// <summary>
        /// A popup object, inactive until opened, with the buttons its base classes wire.
        /// </summary>
        static T Popup<T>(string name) where T : AnimatorPopup
        {
            // The popup is created with the false flag. The three type checks are separate ifs, so
            // a type that matches more than one check gets every matching button.
            var popup = Add<T>(name, s_popups, false);
            if (popup is ClosePopup)
            {
                Set(popup, "m_closeButton", Button("CloseButton", popup.transform));
            }
            if (popup is ConfirmPopup)
            {
                Set(popup, "m_confirmButton", Button("ConfirmButton", popup.transform));
            }
            if (popup is ConfirmCancelPopup)
            {
                Set(popup, "m_cancelButton", Button("CancelButton", popup.transform));
            }
            return popup;
        }

        static void BuildDailyGiftPopups(MivilinDatabase mivilinDb, IconDatabase iconDb)
        {
            var calendar = Popup<DailyGiftCalendarPopup>("DailyGiftCalendarPopup");
            // The seven words build the field names m_dayOneImages through m_daySevenImages. Each
            // field gets a two-image array: Claimed first, Current second.
            string[] days = { "One", "Two", "Three", "Four", "Five", "Six", "Seven" };
            for (int i = 0; i < days.Length; i++)
            {
                var day = Go("Day" + days[i] + "Images", calendar.transform).transform;
                Set(calendar, "m_day" + days[i] + "Images", new[] { Add<Image>("Claimed", day), Add<Image>("Current", day) });
            }
            Set(calendar, "m_gift7Object", Go("Gift7Object", calendar.transform));
            Set(calendar, "m_mivilinLilyGift7Object", Go("MivilinLilyGift7Object", calendar.transform));

            var award = Popup<DailyGiftAwardPopup>("DailyGiftAwardPopup");
            Set(award, "m_rewardAnimator", award.gameObject.AddComponent<Animator>());
            // The confirm button is set here explicitly, after Popup<T> has run its type checks on
            // this popup.
            Set(award, "m_confirmButton", Button("ConfirmButton", award.transform));
            Set(award, "m_openButton", Button("OpenButton", award.transform));
            Set(award, "m_giftImage", Add<Image>("GiftImage", award.transform));
            Set(award, "m_boosterQuantityText", Label("BoosterQuantityText", award.transform));
            // The open sound is a new AudioClip with only its name set.
            Set(award, "m_sfxGiftOpen", new AudioClip { name = "GiftOpen" });
            Set(award, "m_iconDatabase", iconDb);
            Set(award, "m_mivilinDatabase", mivilinDb);
        }

        static void BuildChallengePopups()
        {
            var popup = Popup<HeftysChallengeLeaderboardPopup>("HeftysChallengeLeaderboardPopup");
            var home = Button("HomeButton", popup.transform);
            // The Home and Collect buttons sit at mirrored x offsets on the same y.
            home.transform.localPosition = new Vector3(-150f, -300f, 0f);
            Set(popup, "m_homeButton", home);
            Set(popup, "m_playButton", Button("PlayButton", popup.transform));
            var collect = Button("CollectButton", popup.transform);
            collect.transform.localPosition = new Vector3(150f, -300f, 0f);
            Set(popup, "m_collectButton", collect);
            var questIcon = Add<Image>("PapasQuestRewardIcon", popup.transform);
            // The quest reward icon starts disabled and goes into a public field.
            questIcon.enabled = false;
            popup.papasQuestRewardIcon = questIcon;
            Set(popup, "m_challengeTimer", Label("ChallengeTimer", popup.transform));
            Set(popup, "m_challengeObjectiveText", Label("ChallengeObjectiveText", popup.transform));
            Set(popup, "m_nonFBStuff", Go("NonFBStuff", popup.transform));
            Set(popup, "m_alertBadgeObject", Go("AlertBadgeObject", popup.transform));
            var leaderboard = Add<HeftysChallengeLeaderboard>("HeftysLeaderboard", popup.transform);
            Set(leaderboard, "m_rowParent", Go("Rows", leaderboard.transform).transform);
            Set(popup, "m_heftysLeaderboard", leaderboard);
        }

        static void BuildSocialPopups()
        {
            var mailbox = Popup<MailboxPopup>("MailboxPopup");
            var sendAll = Button("SendAllButton", mailbox.transform);
            // Send all calls the mailbox's RequestToSendLives through a persistent listener.
            sendAll.onClick.AddPersistentListener(mailbox.RequestToSendLives);
            Set(mailbox, "m_sendAllButton", sendAll);
            var noMessages = Go("NoMessagesParent", mailbox.transform);
            Set(mailbox, "m_noMessagesParent", noMessages.transform);
            Set(mailbox, "m_noMessagesText", Label("NoMessagesText", noMessages.transform));
            // The message list parent is created with the false flag, while the no-messages parent
            // is not.
            var messages = Go("MessagesParent", mailbox.transform, false);
            Set(mailbox, "m_messagesParent", messages.transform);
            Set(mailbox, "m_mailGrid", Add<GridLayoutGroup>("MailGrid", messages.transform));
            // The mail item builder below is passed to EngineHost.Prefab, and the result is stored
            // as the mailbox's item prefab.
            Set(mailbox, "m_mailItemPrefab", EngineHost.Prefab(MailItemPrefab));
            Set(mailbox, "m_facebookButton", Button("FacebookButton", mailbox.transform));
            Set(mailbox, "m_heartSFX", new AudioClip { name = "Heart" });
            Set(mailbox, "m_neverFacebookObject", Go("NeverFacebookObject", mailbox.transform));
            Set(mailbox, "m_regularObject", Go("RegularObject", mailbox.transform, false));

            var entry = Popup<LannodexLeaderboardUserInfoPopup>("LannodexLeaderboardUserInfoPopup");
            Set(entry, "m_userName", Label("UserName", entry.transform));
            Set(entry, "m_userRank", Label("UserRank", entry.transform));
            Set(entry, "m_userFBSprite", Add<Image>("UserFBSprite", entry.transform));
            Set(entry, "m_userLevel", Label("UserLevel", entry.transform));
            Set(entry, "m_heartButton", Button("HeartButton", entry.transform));
            Set(entry, "m_homeButton", Button("HomeButton", entry.transform));
        }

        /// <summary>
        /// Builds the mail item prefab. Its accept button calls the item's own AcceptMail through a
        /// persistent listener, and the button's text label is a child of that button.
        /// </summary>
        static MailItem MailItemPrefab()
        {
            var item = Add<MailItem>("MailItem", null);
            Set(item, "m_messageText", Label("MessageText", item.transform));
            Set(item, "m_profileImage", Add<Image>("ProfileImage", item.transform));
            var accept = Button("AcceptButton", item.transform);
            accept.onClick.AddPersistentListener(item.AcceptMail);
            Set(item, "m_buttonText", Label("ButtonText", accept.transform));
            return item;
        }
    }
}
