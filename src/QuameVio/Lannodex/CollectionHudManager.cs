/*
 * Backs the collection screen's buttons. Purchase, booster, shop and settings dialogs go through
 * HudPopups, alongside the leaderboard and mailbox popups, Facebook hearts and login, and scene
 * loads for a normal or challenge level. Opening a friend's collection saves the leaderboard data
 * and a flag to prefs and reloads the Collection scene; Start then sees the flag, clears it and
 * reopens the leaderboard. HudPopups opens named popups, fills their Message text and ties
 * clean-up to their close button.
 */
using System;
using QuameVio.BubbleShooter;
using QuameVio.ExampleProject;
using QuameVio.Popups;
using Sony;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
    /// <summary>
    /// The collection screen's HUD: the references the panes use, and the dialogs and scene changes its buttons and deeplinks ask for.
    /// </summary>
    public class CollectionHudManager : MonoBehaviour
    {
        public MivilinDatabase MivilinDB;
        public IconDatabase IconDB;
        public PlacematPresenter PlacematPresenterRef;
        public MissionService MissionServiceRef;
        public ChallengeModeHud challengeModeHud;
        public Transform MivilinPlacematPositionTransform;

        [SerializeField]
        private CollectionNpcGraphicDatabase m_graphicDatabase;

        /// <summary>
        /// These read permissions are requested by the mailbox's Facebook button.
        /// </summary>
        private static readonly string[] FacebookPermissions = { "public_profile", "email", "user_friends" };

        private void Awake()
        {
            // Awake overwrites any MissionServiceRef set in the inspector.
            MissionServiceRef = new MissionService(MivilinDB, m_graphicDatabase);
        }

        private void Start()
        {
            if (LeaderboardUserInfoData.PrefSetForSceneChange())
            {
                // The flag is cleared first so later loads of the scene don't reopen the popup.
                LeaderboardUserInfoData.ClearPrefForSceneChange();
                HandleLeaderboardButtonClicked();
            }
        }

        public void OpenPurchaseSuccessPopup(int amount)
        {
            // An amount of 50 shows "+50".
            HudPopups.Open("PurchaseSuccessPopup", "+" + amount);
        }

        public void OpenPurchaseFailedPopup()
        {
            HudPopups.Open("PurchaseFailedPopup", null);
        }

        public void OpenBoosterGrantedPopup(BoosterType booster, int amount)
        {
            HudPopups.GrantBooster(booster, amount);
            HudPopups.Open("BoosterGrantedPopup", HudPopups.BoosterText(booster, amount));
        }

        public void HandleCoinShopRequested()
        {
            // The shop and settings dialogs end a deeplink's wait when closed.
            HudPopups.Open("CoinShopPopup", null, true);
        }

        public void OpenSettingsPopup()
        {
            HudPopups.Open("SettingsPopup", null, true);
        }

        public void HandleLeaderboardButtonClicked()
        {
            var popup = NewPopupService.Instance.GetPopup<LannodexLeaderboardUserInfoPopup>("LannodexLeaderboardUserInfoPopup");
            // Returning when the popup is already open stops a second set of handlers being added.
            if (popup == null || NewPopupService.Instance.OpenPopups.Contains(popup))
            {
                return;
            }

            popup.Init(LeaderboardUserInfoData.LoadDataFromPref());
            popup.OpenCollectionFriendsEvent += HandleOpenCollectionFriends;
            // The handler is removed when the close button is clicked.
            HudPopups.CloseOnClick(popup, () => popup.OpenCollectionFriendsEvent -= HandleOpenCollectionFriends);
            NewPopupService.Instance.OpenPopup(popup);
        }

        public void OpenMailbox()
        {
            var popup = NewPopupService.Instance.GetPopup<MailboxPopup>("MailboxPopup");
            if (popup == null || NewPopupService.Instance.OpenPopups.Contains(popup))
            {
                return;
            }

            popup.InitializeMailbox(HeartService.Instance, LannodexSaveService.Instance.playerData.earnedFacebookIncent);
            popup.SendLivesClicked += HandleSendLivesClicked;
            popup.FacebookClickEvent += HandleFacebookClicked;
            // Both handlers are removed together when the popup closes.
            HudPopups.CloseOnClick(popup, () =>
            {
                popup.SendLivesClicked -= HandleSendLivesClicked;
                popup.FacebookClickEvent -= HandleFacebookClicked;
            });
            NewPopupService.Instance.OpenPopup(popup);
        }

        public void HandleGameplayRequested()
        {
            BaseGameInitializer.StartLevel(HudPopups.NextLevelNumber);
            SceneManager.LoadScene("LannodexGameplay");
        }

        public void HandleHeftysChallengeGameplayRequested()
        {
            // Uses the same next level as normal play, with the "isChallengeLevel" argument added.
            BaseGameInitializer.StartLevel(HudPopups.NextLevelNumber, "isChallengeLevel");
            SceneManager.LoadScene("LannodexGameplay");
        }

        private void HandleOpenCollectionFriends(LeaderboardUserInfoData data)
        {
            // The data and the flag survive the scene load through prefs, for Start to read.
            LeaderboardUserInfoData.SaveDataToPref(data);
            LeaderboardUserInfoData.SavePrefForSceneChange();
            SceneManager.LoadScene("Collection");
        }

        private void HandleSendLivesClicked()
        {
            // Hearts go to every friend id returned, with no result callback.
            FbService.instance.GetFriendIds(ids => FbService.instance.SendHeartsToListOfFriends(ids, null));
        }

        private void HandleFacebookClicked()
        {
            FbService.instance.Login(FacebookPermissions);
        }
    }

    /// <summary>
    /// The small message dialogs the HUDs share: popups registered under a name, with a child Text named "Message" for the value shown.
    /// </summary>
    public static class HudPopups
    {
        public static int NextLevelNumber
        {
            // The completed index plus 2; for example, an index of 4 gives level 6.
            get { return LannodexSaveService.Instance.playerData.highestLevelCompletedIndex + 2; }
        }

        // endsDeeplinkWait: closing it ends the wait of a deeplink that opened it.
        public static void Open(string popupName, string message, bool endsDeeplinkWait = false)
        {
            var service = NewPopupService.Instance;
            var popup = service.GetPopup<ClosePopup>(popupName);
            if (popup == null)
            {
                LogIt.Error("HudPopups", "No popup named " + popupName);
                return;
            }

            // The close hook is added only when the popup isn't open yet, so reopening doesn't
            // stack handlers. Closing the popup clears Deeplinks.deeplinkPopupOpen.
            if (endsDeeplinkWait && !service.OpenPopups.Contains(popup))
            {
                CloseOnClick(popup, () => Deeplinks.deeplinkPopupOpen = false);
            }

            service.OpenPopup(popup);
            // The message is written after opening, to every Text named "Message", inactive ones
            // included; a null message leaves them unchanged.
            foreach (var text in popup.GetComponentsInChildren<Text>(true))
            {
                if (message != null && text.name == "Message")
                {
                    text.text = message;
                }
            }
        }

        // The close button runs onClosed, then closes the popup.
        public static void CloseOnClick(ClosePopup popup, Action onClosed)
        {
            // Declaring closed first lets the lambda unsubscribe itself, so it runs once. It then
            // runs onClosed and closes the popup.
            Action closed = null;
            closed = () =>
            {
                popup.CloseEvent -= closed;
                onClosed();
                NewPopupService.Instance.ClosePopup(popup);
            };
            popup.CloseEvent += closed;
        }

        // Coins are added by the caller; unlimited hearts are hours.
        public static void GrantBooster(BoosterType booster, int amount)
        {
            // HeartService saves on its own, and the Save below runs for every booster, coins
            // included.
            if (booster == BoosterType.UnlimitedHearts)
            {
                HeartService.Instance.AddUnlimitedHours(amount);
            }
            else if (booster != BoosterType.CoinsSingle)
            {
                LannodexSaveService.Instance.playerData.boosterInventory.Add(booster, amount);
            }

            LannodexSaveService.Instance.Save();
        }

        public static string BoosterText(BoosterType booster, int amount)
        {
            // The text is built from enum names: UnlimitedHearts with 2 gives "UnlimitedHearts
            // +2h", and Aimline with 3 gives "Aimline x3".
            return booster == BoosterType.UnlimitedHearts ? booster + " +" + amount + "h" : booster + " x" + amount;
        }
    }
}
