/*
 * Turns deep-link strings into in-game actions: coin purchases, coin and booster grants, a
 * Facebook login with an optional coin reward, support email, store pages and jumps to specific
 * screens. One component registers itself as the static instance, and the static Process method
 * uses that instance's purchase service, its coroutines and its in-memory Facebook reward. A link
 * is usually stored in savedDeeplink and run through ProcessSavedDeeplink. For the shop or
 * settings links, the completion callback is held until deeplinkPopupOpen goes false. Purchase
 * rewards are kept in PlayerPrefs under keys built from PlayerPrefsRewardKey until they are
 * granted or cleared.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;
using Facebook.Unity;
using QuameVio;
using QuameVio.Lannodex;

namespace Sony
{
    /// <summary>
    /// Holds the purchase service and the pending Facebook reward that the static methods reach
    /// through the single registered instance.
    /// </summary>
    public class Deeplinks : MonoBehaviour
    {

        /// <summary>
        /// Link read by ProcessSavedDeeplink; an empty value matches no branch in Process and does
        /// nothing.
        /// </summary>
        public static string savedDeeplink = string.Empty;

        [SerializeField]
        DeeplinkPurchasing purchaseService;

        /// <summary>
        /// When true, WaitForDeeplinkDismissal keeps waiting; the shop and settings links set it so
        /// the caller's completion waits for the popup to close.
        /// </summary>
        public static bool deeplinkPopupOpen = false;

        /// <summary>
        /// First component to run Init; Process reads its purchaseService and
        /// fbConnectRewardAmount.
        /// </summary>
        static Deeplinks instance;

        // rewards from deeplinks will be held in memory until fb confirms the connection
        int fbConnectRewardAmount = 0;

        /// <summary>
        /// Base key for persisted rewards: per-product ints go under this key plus "_" and the
        /// product id, and an encrypted JSON dictionary goes under the bare key.
        /// </summary>
        public const String PlayerPrefsRewardKey = "deepRewards";

        void Start()
        {
            Init();
        }

        /// <summary>
        /// Keeps the first registered component; later ones leave instance unchanged.
        /// </summary>
        public void Init()
        {
            if (instance == null)
            {
                instance = this;
            }
        }

        public static void ProcessSavedDeeplink(Action onComplete)
        {
            // Only these two links open a popup that must be dismissed before onComplete may run.
            if (savedDeeplink == "showShop" || savedDeeplink == "showSettings")
            {
                deeplinkPopupOpen = true;
            }
            else
            {
                deeplinkPopupOpen = false;
            }

            // Runs the link before the wait starts, so the popup it opens is already showing while
            // the flag is being polled.
            Deeplinks.Process(savedDeeplink);

            // StartCoroutine runs the coroutine up to its first yield, so when the flag is false
            // onComplete is called before this method returns.
            if (instance != null)
            {
                instance.StartCoroutine(instance.WaitForDeeplinkDismissal(onComplete));
            }
            else
            {
                // With no instance, there is nothing to run the wait, so completion fires at once.
                if (onComplete != null)
                {
                    onComplete();
                }
            }
        }

        /// <summary>
        /// Branches are checked in order with Contains, not by prefix, so a link with "iap-"
        /// anywhere in it is handled as a purchase before any other branch. Scene objects are
        /// looked up once at the start; the active scene name then decides which of them receives
        /// the popup call.
        /// </summary>
        public static void Process(string link)
        {
            // Each lookup returns null when no such object is loaded in the current scene.
            CollectionHudManager colHud = UnityEngine.Object.FindObjectOfType<CollectionHudManager>();
            CollectionController colControl = UnityEngine.Object.FindObjectOfType<CollectionController>();
            LannodexActualGame game = UnityEngine.Object.FindObjectOfType<LannodexActualGame>();
            MivilinInventory inventory = UnityEngine.Object.FindObjectOfType<MivilinInventory>();

            if (link.Contains("iap-"))
            { //iap-[currency]-[amount]
                int rewardAmount;
                string[] split;
                // Example: "iap-gold-500" becomes "gold-500", which splits into ["gold", "500"];
                // split[0] names the product and split[1] is the coin reward.
                split = link.Replace("iap-", string.Empty).Split('-');
                if (Int32.TryParse(split[1], out rewardAmount))
                {
                    // The product id is the fixed prefix plus the first segment, so "gold" gives
                    // the prefix followed by "gold".
                    string productId = "com.sonypicturestelevision.smurfslostvillage." + split[0];

                    // Runs when the purchase service reports back; fulfill is handed in by the
                    // service and is only called on success.
                    Action<bool, Action> callback = (success, fulfill) =>
                    {
                        if (success)
                        {
                            Analytics.Store_Event(StoreEffectorEnum.PURCHASE, productId, rewardAmount, "Deeplink");
                            if (inventory == null)
                            {
                                SonyLog.Error(instance, "Null inventory");
                                return;
                            }

                            // Popup choice follows the active scene; in any other scene no popup
                            // opens, but coins are still added.
                            if (SceneManager.GetActiveScene().name == "Collection")
                            {
                                colHud.OpenPurchaseSuccessPopup(rewardAmount);
                            }
                            else if (SceneManager.GetActiveScene().name == "LannodexGameplay")
                            {
                                game.OpenBoosterGrantedPopup(BoosterType.CoinsSingle, rewardAmount);
                            }

                            // Coins are added before the pending reward is cleared and the game
                            // saved, so the saved state already includes them.
                            MivilinInventory.AddCoins(rewardAmount, CoinEffector.BUYCOINS);
                            var saveService = LannodexSaveService.Instance;

                            // Removes both stored forms of the pending reward for this product, so
                            // it is not granted again from PlayerPrefs.
                            ClearRewardAmount(productId);

                            if (saveService == null)
                            {
                                SonyLog.Error(instance, "Null SaveService");
                                return;
                            }
                            // fulfill is reached only after a successful Save; if the inventory or
                            // the save service is null, it is never called.
                            saveService.Save();
                            if (fulfill == null)
                            {
                                SonyLog.Error(instance, "Null fulfill");
                                return;
                            }
                            fulfill();
                        }
                        else
                        {
                            // On failure the stored reward is left in place; only the failure is
                            // logged and a popup is shown.
                            Analytics.Store_Event(StoreEffectorEnum.FAIL, productId, rewardAmount, "Deeplink");
                            if (SceneManager.GetActiveScene().name == "Collection")
                            {
                                colHud.OpenPurchaseFailedPopup();
                            }
                            else if (SceneManager.GetActiveScene().name == "LannodexGameplay")
                            {
                                game.OpenPurchaseFailedPopup();
                            }
                        }
                    };

                    // Saved before the purchase starts, so the amount outlives a restart that
                    // comes before the callback.
                    SaveRewardAmount(productId, rewardAmount);
                    // The purchase service also receives the reward amount; the ATTEMPT event is
                    // logged after this call returns.
                    instance.purchaseService.Purchase(productId, callback, rewardAmount);
                    Analytics.Store_Event(StoreEffectorEnum.ATTEMPT, productId, rewardAmount, "Deeplink");
                }
                else
                {
                    SonyLog.Warning(instance, "Cannot parse IAM reward amount.");
                }
            }
            else if (link.Contains("grantCoins-"))
            { //[amount]-[url]
                // Example: "grantCoins-100-[url]" becomes "100-[url]". Splitting into at most two
                // parts keeps any dashes inside the URL.
                link = link.Replace("grantCoins-", string.Empty);
                string[] split = link.Split(new[] { '-' }, 2);
                int amount = 0;

                // Coins are granted and saved right away, with no purchase, only when the amount
                // parses.
                if (Int32.TryParse(split[0], out amount))
                {
                    MivilinInventory.AddCoins(amount, CoinEffector.GIFTIAM);
                    LannodexSaveService.Instance.Save();

                    if (SceneManager.GetActiveScene().name == "Collection")
                    {
                        colHud.OpenPurchaseSuccessPopup(amount);
                    }
                    else if (SceneManager.GetActiveScene().name == "LannodexGameplay")
                    {
                        game.OpenBoosterGrantedPopup(BoosterType.CoinsSingle, amount);
                    }
                }
                else
                {
                    SonyLog.Warning(instance, "Cannot parse IAM reward amount.");
                }

				// The URL is opened even when the amount failed to parse.
				if (split.Length == 2)
				{
					Application.OpenURL(split[1]);
				}
            }
            else if (link.Contains("grantBooster-"))
            { //[booster]-[amount]-[url]
                link = link.Replace("grantBooster-", string.Empty);
                // Example: "grantBooster-aimLine-3-[url]" gives ["aimLine", "3", "[url]"]; at most
                // three parts, so dashes in the URL survive.
                string[] split = link.Split(new[] { '-' }, 3);

                BoosterType booster;

                // An unknown booster name logs a warning and ends Process, so no popup or URL
                // follows.
                switch (split[0])
                {
                    case "aimLine":
                        booster = BoosterType.Aimline; break;
                    case "moreBubbles":
                        booster = BoosterType.MoreBubbles; break;
                    case "queueExtend":
                        booster = BoosterType.QueueExtend; break;
                    case "rainbowBubble":
                        booster = BoosterType.RainbowBubble; break;
                    case "superFill":
                        booster = BoosterType.SuperFill; break;
                    case "unlimitedHearts":
                        booster = BoosterType.UnlimitedHearts; break;
                    default:
                        SonyLog.Warning(instance, "Cannot parse IAM reward type."); return;
                }

                int amount = 1;

                // TryParse writes 0 when it fails, so amount is set back to 1. A missing or bad
                // count therefore means one booster.
                if (split.Length < 2 || Int32.TryParse(split[1], out amount) == false)
                {
                    SonyLog.Warning(instance, "Cannot parse IAM reward amount.");
                    amount = 1;
                }

                // This branch only opens the granted popup for the active scene; it changes no
                // inventory itself.
                if (SceneManager.GetActiveScene().name == "Collection")
                {
                    colHud.OpenBoosterGrantedPopup(booster, amount);
                }
                else if (SceneManager.GetActiveScene().name == "LannodexGameplay")
                {
                    game.OpenBoosterGrantedPopup(booster, amount);
                }

				// Only a third part is treated as a URL; "grantBooster-aimLine-3" opens nothing.
				if (split.Length == 3)
				{
					Application.OpenURL(split[2]);
				}
            }
            else if (link.Contains("connectFacebook"))
            {
                // Example: "connectFacebook-50" parses the text after the first dash, 50, into the
                // instance's reward. A failed parse stores 0. With no dash, the value held from
                // before is kept.
                if (link.Contains("-"))
                {
                    Int32.TryParse(link.Substring(link.IndexOf("-") + 1), out instance.fbConnectRewardAmount);
                }
                // With a non-zero reward, the handler is subscribed before login starts, so it
                // sees the success event.
                if (instance.fbConnectRewardAmount != 0)
                {
                    FbService.instance.LoginSuccessEvent += instance.HandleFBConnectReward;
                }
                // Login is requested with or without a reward.
                string[] perms = new String[] { "public_profile", "email", "user_friends" };
                FbService.instance.Login(perms);
            }
            else
            {
                // Remaining links must match exactly, unlike the Contains checks above.
                switch (link)
                {
                    case "emailSupport":
                        instance.EmailSupport();
                        break;
                    case "showShop": //open coin shop
                        if (SceneManager.GetActiveScene().name == "Collection")
                        {
                            colHud.HandleCoinShopRequested();
                        }
                        else if (SceneManager.GetActiveScene().name == "LannodexGameplay")
                        {
                            game.OpenCoinStoreFromDeeplink();
                        }
                        break;
                    case "showSettings": //open settings popup
                        colHud.OpenSettingsPopup();
                        break;
                    case "heartSend": //open leaderboard panel
                        colHud.HandleLeaderboardButtonClicked();
                        break;
                    case "heartReceived": //open mailbox
                        colHud.OpenMailbox();
                        break;
                    case "startLevel": //start gameplay w/ currently selected level
                        colHud.HandleGameplayRequested();
                        break;
                    case "heftysChallenge":
                        colHud.HandleHeftysChallengeGameplayRequested();
                        break;
                    case "papaQuest":
                        // Optional HUD objects are looked up again for each call; when one is
                        // absent, the link does nothing.
                        if (FindObjectOfType<PapaQuestHUD>() != null)
                        {
                            FindObjectOfType<PapaQuestHUD>().PopQuestPopup();
                        }
                        break;
                    case "minimap":
                        if (FindObjectOfType<LannodexMinimapEventHUD>() != null)
                        {
                            FindObjectOfType<LannodexMinimapEventHUD>().OnClick();
                        }
                        break;
                    case "levelsChallenge":
                        if (FindObjectOfType<SeasonalEventHUD>() != null)
                        {
                            FindObjectOfType<SeasonalEventHUD>().OnClick();
                        }
                        break;
                    case "saleIAM":
                        if (FindObjectOfType<IamSaleButton>() != null)
                        {
                            FindObjectOfType<IamSaleButton>().ShowIAM();
                        }
                        break;
                    case "tabLannodex":
                        if (FindObjectOfType<CollectionPanesController>() != null)
                        {
                            FindObjectOfType<CollectionPanesController>().HandleLannodexTabClick();
                        }
                        break;
                    case "tabDecorations":
                        if (FindObjectOfType<CollectionPanesController>() != null)
                        {
                            FindObjectOfType<CollectionPanesController>().HandleDecorationsTabClick();
                        }
                        break;
                    case "tabLocations":
                        if (FindObjectOfType<CollectionPanesController>() != null)
                        {
                            FindObjectOfType<CollectionPanesController>().HandleLocationsTabClick();
                        }
                        break;
                    case "tabMissions":
                        if (FindObjectOfType<CollectionPanesController>() != null)
                        {
                            FindObjectOfType<CollectionPanesController>().HandleMissionTabClick();
                        }
                        break;
                    case "showAppReviewPage":
                        Application.OpenURL("https://play.google.com/store/apps/details?id=com.sonypicturestelevision.smurfslostvillage");
                        break;
                    case "showAppStore":
                        Application.OpenURL("https://play.google.com/store/apps/details?id=com.sonypicturestelevision.smurfslostvillage");
                        break;
                    case "showMoreGames":
                        Application.OpenURL("https://play.google.com/store/apps/developer?id=Sony+Pictures+Television");
                        break;
                    // Recognised but given no action here, as is any unknown link.
                    case "requestPushPermission":
                        break;
                    default:
                        break;
                }
            }
        }

        // only when a product has been successfully purchased should we call this
        public static void ClearRewardAmount(String productId)
        {
            // Any failure in decrypting, parsing or saving is logged and swallowed, so callers
            // continue.
            try
            {
                // Deletes the per-product int written by SaveRewardAmount.
                PlayerPrefs.DeleteKey(PlayerPrefsRewardKey + "_" + productId);
                // An absent or empty string leaves the dictionary empty, so nothing is rewritten.
                string encryptedJson = PlayerPrefs.GetString(PlayerPrefsRewardKey, null);
                Dictionary<String, int> rewards = new Dictionary<String, int>();
                if (!String.IsNullOrEmpty(encryptedJson))
                {
                    string json = Encryption.Decrypt(encryptedJson);
                    rewards = JsonConvert.DeserializeObject<Dictionary<String, int>>(json);
                }

                // The encrypted dictionary is rewritten only when it held this product.
                if (rewards.ContainsKey(productId))
                {
                    rewards.Remove(productId);

                    string newJson = JsonConvert.SerializeObject(rewards);
                    string encryptedReward = Encryption.Encrypt(newJson);

                    PlayerPrefs.SetString(PlayerPrefsRewardKey, encryptedReward);
                }
            }
            catch (Exception e)
            {
                SonyLog.Error(instance, "SaveRewardAmount got " + e + ": " + e.Message);
            }
        }

        // iap rewards (saved persistently until they are granted)
        static void SaveRewardAmount(String productId, int rewardAmount)
        {
            // A later call for the same product overwrites the earlier amount.
            PlayerPrefs.SetInt(PlayerPrefsRewardKey + "_" + productId, rewardAmount);
        }

        // iap rewards (to be awarded after a deeplink iap)
        // the value will only remain stored until this method is called and the reward is granted
        public static int? GetRewardAmount(String productId)
        {
            // retrieve reward (-1 signifies it's not there)
            int rewardAmount = PlayerPrefs.GetInt(PlayerPrefsRewardKey + "_" + productId, -1);

            // -1 is the default returned for a missing key, so a stored reward of exactly -1 also
            // reads as absent. A found value is deleted, so a second call returns null.
            if (rewardAmount == -1)
            {
                return null;
            }

            // erase key, since it's no longer needed
            PlayerPrefs.DeleteKey(PlayerPrefsRewardKey + "_" + productId);

            // return value
            return rewardAmount;
        }

        /// <summary>
        /// Runs once on login success: it shows the popup, adds and saves the coins, then
        /// unsubscribes and resets the amount to 0 so a later login grants nothing.
        /// </summary>
        void HandleFBConnectReward()
        {
            CollectionHudManager colHud = UnityEngine.Object.FindObjectOfType<CollectionHudManager>();
            colHud.OpenPurchaseSuccessPopup(fbConnectRewardAmount);
            MivilinInventory.AddCoins(fbConnectRewardAmount, CoinEffector.GIFTFBCONNECT);
            LannodexSaveService.Instance.Save();
            // Unsubscribing here stops repeated grants if the login event fires again.
            FbService.instance.LoginSuccessEvent -= HandleFBConnectReward;
            fbConnectRewardAmount = 0;
        }

        // returned as IEnumerator to allow for dismissal via UI or wherever
        IEnumerator WaitForDeeplinkDismissal(Action onComplete)
        {
            // Polls once per frame; the loop ends only when deeplinkPopupOpen becomes false.
            while (deeplinkPopupOpen)
            {
                yield return null;
            }

            if (onComplete != null)
            {
                onComplete();
            }
        }

        /// <summary>
        /// Builds a mailto link holding device, user, Facebook and version details, then hands it
        /// to the OS mail handler.
        /// </summary>
        void EmailSupport()
        {

            LannodexSaveService saveService = LannodexSaveService.Instance;

            // EscapeURL writes spaces as "+", which mail clients would show literally, so they are
            // replaced with "%20".
            String subjectEncoded = WWW.EscapeURL("Lannodex");
            subjectEncoded = subjectEncoded.Replace("+", "%20"); //WWW doesn't encode spaces in the proper way

            // The login check below always replaces this value, so the final text comes from
            // FB.IsLoggedIn.
            String facebookId = String.Empty;
            if (AccessToken.CurrentAccessToken != null)
            {
                facebookId = AccessToken.CurrentAccessToken.UserId;
            }

            if (FB.IsLoggedIn == true)
            {
                facebookId = AccessToken.CurrentAccessToken.UserId + " (Logged In)";
            }
            else
            {
                facebookId = "(Not Logged In)";
            }

            // The body starts with a line for the user's own notes, then one diagnostic field per
            // line.
            String emailBody = "Add any additional details of the issue here" + "\n"
                                + "\nDevice ID: " + SystemInfo.deviceUniqueIdentifier
                                + "\nUser ID: " + saveService.userId
                                + "\nFacebook ID: " + facebookId
                                + "\nDevice Version: " + SystemInfo.deviceModel
                                + "\nClient Version: " + global::CurrentBundleVersion.version
                                + "\nOS: " + SystemInfo.operatingSystem;

            // The whole body is escaped so newlines and symbols survive inside the query string.
            emailBody = UnityEngine.WWW.EscapeURL(emailBody);
            emailBody = emailBody.Replace("+", "%20"); //WWW doesn't encode spaces in the proper way

            String email = "gamesupport@helpdesk.example";

            // Shape: mailto:address?subject=...&body=..., with subject and body already
            // percent-encoded.
            string url = "mailto:" + email + "?subject=" + subjectEncoded + "&body=" + emailBody;

            UnityEngine.Application.OpenURL(url);
        }
    }
}
