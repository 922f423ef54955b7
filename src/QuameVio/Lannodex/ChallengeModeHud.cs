/*
 * Opens the challenge leaderboard popup and wires its buttons: Collect closes the popup, and Play
 * asks the scene's CollectionHudManager to start a challenge level.
 */
using UnityEngine;

namespace QuameVio.Lannodex
{
    public class ChallengeModeHud : MonoBehaviour
    {
        /// <summary>
        /// The argument is ignored: the popup gets the challenge the server has now.
        /// </summary>
        public void OpenHeftysChallengeLeaderboard(ActiveChallengeData ignoredArg)
        {
            HeftysChallengeLeaderboardPopup popup =
                QuameVio.Popups.NewPopupService.Instance.GetPopup<HeftysChallengeLeaderboardPopup>("HeftysChallengeLeaderboardPopup");
            if (popup == null)
            {
                LogIt.Error(this, "null HeftysChallengeLeaderboardPopup");
                return;
            }
            // The popup gets a new ActiveChallengeData only while the server reports an active
            // challenge; otherwise it gets null.
            ActiveChallengeData data = ActiveChallengeData.challengeData != null ? new ActiveChallengeData() : null;
            popup.InitPopup(data, LannodexSaveService.Instance.userId, false);
            // Removing each handler before adding it keeps one subscription per handler, however
            // often the popup is opened.
            popup.PlayButtonClickedEvent -= HandlePlayButtonClicked;
            popup.PlayButtonClickedEvent += HandlePlayButtonClicked;
            popup.CollectButtonClickedEvent -= HandleCollectButtonClicked;
            popup.CollectButtonClickedEvent += HandleCollectButtonClicked;
            QuameVio.Popups.NewPopupService.Instance.OpenPopup(popup);
        }

        private void HandleCollectButtonClicked()
        {
            // The popup is looked up again by name rather than kept from when it was opened.
            QuameVio.Popups.NewPopupService.Instance.ClosePopup(
                QuameVio.Popups.NewPopupService.Instance.GetPopup<HeftysChallengeLeaderboardPopup>("HeftysChallengeLeaderboardPopup"));
        }

        private void HandlePlayButtonClicked()
        {
            // If the scene has no CollectionHudManager, Play does nothing.
            CollectionHudManager hudManager = FindObjectOfType<CollectionHudManager>();
            if (hudManager)
            {
                hudManager.HandleHeftysChallengeGameplayRequested();
            }
        }
    }
}
