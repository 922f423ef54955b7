/*
 * Shows a timed challenge's leaderboard with play, home and collect buttons, and switches to an
 * ended state once the time runs out. InitPopup must be called first: it chooses the visible
 * buttons from the victory flag and the remaining time. Update refreshes the timer each frame
 * until HandleChallengeExpired sets the expired flag, which stops refreshing. The leaderboard is
 * shown and initialized only after the intro ends, and its score result either enables play or
 * handles a network failure. Button clicks are passed on as events for the owner.
 */
using System;
using DG.Tweening;
using Facebook.Unity;
using QuameVio.BubbleShooter;
using QuameVio.Frameworks.Localization;
using QuameVio.Popups;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
    public class HeftysChallengeLeaderboardPopup : ClosePopup
    {
        /// <summary>
        /// Set from outside. When present, it replaces the alert badge during the intro and is
        /// animated after the intro if a quest has been completed.
        /// </summary>
        [HideInInspector]
        public Image papasQuestRewardIcon;
        [SerializeField] Button m_homeButton;
        [SerializeField] Button m_playButton;
        [SerializeField] Button m_collectButton;
        [SerializeField] Text m_challengeTimer;
        [SerializeField] HeftysChallengeLeaderboard m_heftysLeaderboard;
        [SerializeField] Text m_challengeObjectiveText;
        [SerializeField] GameObject m_nonFBStuff;
        [SerializeField] GameObject m_alertBadgeObject;

        /// <summary>
        /// Any value above zero shows the alert badge at intro start.
        /// </summary>
        public int DailyGiveActive { get; set; }

        ActiveChallengeData m_activeChallengeData;
        /// <summary>
        /// Set by HandleChallengeExpired; only InitPopup clears it.
        /// </summary>
        bool m_challengeExpired;
        bool m_isVictoryFlow;
        string currentPlayerId;

        public event Action PlayButtonClickedEvent;
        public event Action HomeButtonClickedEvent;
        public event Action CollectButtonClickedEvent;

        public HeftysChallengeLeaderboardPopup() { DailyGiveActive = 0; }

        public void InitPopup(ActiveChallengeData data, string currentUserId, bool isVictoryPopup)
        {
            // Play stays visible but disabled until scores are retrieved successfully.
            m_playButton.gameObject.SetActive(true);
            m_playButton.interactable = false;
            m_challengeExpired        = false;
            m_activeChallengeData     = data;
            m_isVictoryFlow           = isVictoryPopup;
            currentPlayerId           = currentUserId;
            // challengeData and timeRemaining are static members of the type, so they are read
            // even when the data argument is null.
            if (ActiveChallengeData.challengeData != null)
            {
                m_challengeObjectiveText.text = Localization.GetText(ActiveChallengeData.challengeData.blurbId);
            }

            if (m_isVictoryFlow)
            {
                if (ActiveChallengeData.timeRemaining != null)
                {
                    // Victory flow: zero or negative time leaves only collect; positive or unknown
                    // time shows home and play.
                    if (ActiveChallengeData.timeRemaining.Value.TotalSeconds <= 0)
                    {
                        m_homeButton.gameObject.SetActive(false);
                        m_playButton.gameObject.SetActive(false);
                        m_collectButton.gameObject.SetActive(true);
                    }
                    else
                    {
                        m_homeButton.gameObject.SetActive(true);
                        m_playButton.gameObject.SetActive(true);
                        m_collectButton.gameObject.SetActive(false);
                    }
                }
                else
                {
                    m_homeButton.gameObject.SetActive(true);
                    m_playButton.gameObject.SetActive(true);
                    m_collectButton.gameObject.SetActive(false);
                }
            }
            else
            {
                // Outside victory flow, play remains the only button shown.
                m_collectButton.gameObject.SetActive(false);
                m_homeButton.gameObject.SetActive(false);
            }

            // Last, so the buttons and objective set above don't undo what expiry shows.
            if (m_activeChallengeData == null)
            {
                // Update's expiry checks need non-null data, so null data must be expired here or
                // it never would be.
                HandleChallengeExpired();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Unity's null check skips buttons that are not assigned; OnDisable removes the same
            // listeners.
            if (m_playButton)
            {
                m_playButton.onClick.AddListener(HandlePlayButtonClick);
            }

            if (m_homeButton)
            {
                m_homeButton.onClick.AddListener(HandleHomeButtonClick);
            }

            if (m_collectButton)
            {
                m_collectButton.onClick.AddListener(HandleCollectButtonClick);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (m_playButton)
            {
                m_playButton.onClick.RemoveListener(HandlePlayButtonClick);
            }

            if (m_homeButton)
            {
                m_homeButton.onClick.RemoveListener(HandleHomeButtonClick);
            }

            if (m_collectButton)
            {
                m_collectButton.onClick.RemoveListener(HandleCollectButtonClick);
            }
        }

        protected override void OnIntroStart()
        {
            base.OnIntroStart();

            // The badge turns on when a daily give is pending or quest missions have updates.
            if (DailyGiveActive > 0 || PapaQuestService.papaQuestHasMissionUpdates)
            {
                m_alertBadgeObject.SetActive(true);
            }
            else
            {
                m_alertBadgeObject.SetActive(false);
            }

            // A reward icon hides the badge until the reward animation finishes.
            if (papasQuestRewardIcon != null)
            {
                m_alertBadgeObject.SetActive(false);
                papasQuestRewardIcon.enabled = true;
            }

            if (m_heftysLeaderboard)
            {
                // Hidden during the intro; OnIntroEnd shows and initializes it.
                m_heftysLeaderboard.gameObject.SetActive(false);
            }

        }

        protected override void OnIntroEnd()
        {
            base.OnIntroEnd();

            if (m_heftysLeaderboard)
            {
                m_heftysLeaderboard.gameObject.SetActive(true);
                m_heftysLeaderboard.InitializeLeaderboard(currentPlayerId);
                // Removing before adding keeps one subscription across repeated intros.
                m_heftysLeaderboard.PlayerScoresRetrievedEvent -= HandlePlayerScoresRetrievedFromServer;
                m_heftysLeaderboard.PlayerScoresRetrievedEvent += HandlePlayerScoresRetrievedFromServer;
            }

            // The non-Facebook content shows only when logged out; HandleFBLoginSuccess hides it
            // later.
            if (FbService.instance.IsLoggedIn)
            {
                m_nonFBStuff.SetActive(false);
            }
            else
            {
                m_nonFBStuff.SetActive(true);
            }


            if (PapaQuestService.instance.hasCompletedQuest && papasQuestRewardIcon != null)
            {

                // Moves the icon under the popup and sets its anchored position to zero before it
                // flies off.
                papasQuestRewardIcon.rectTransform.SetParent(transform);
                papasQuestRewardIcon.rectTransform.position = Vector3.zero;
                papasQuestRewardIcon.rectTransform.anchoredPosition = Vector2.zero;

                papasQuestRewardIcon.enabled = true;

                // Flies to collect when it is visible, otherwise to home, over one second.
                if (m_collectButton.gameObject.activeSelf)
                {
                    papasQuestRewardIcon.rectTransform.DOMove(
                        m_collectButton.GetComponent<RectTransform>().position, 1);
                }
                else
                {
                    papasQuestRewardIcon.rectTransform.DOMove(
                        m_homeButton.GetComponent<RectTransform>().position, 1);
                }

                // The shrink starts after 0.6 s and lasts 1 s, so it overlaps the last 0.4 s of
                // the move. On completion the badge shows again.
                papasQuestRewardIcon.rectTransform.DOScale(0, 1).SetEase(Ease.OutBack)
                .SetDelay(.6f).OnComplete(OnPapasQuestRewardAnimationComplete);
            }
        }

        protected override void OnOutroStart()
        {
            if (m_heftysLeaderboard)
            {
                // Unsubscribes and hides the leaderboard before the base outro runs.
                m_heftysLeaderboard.PlayerScoresRetrievedEvent -= HandlePlayerScoresRetrievedFromServer;
                m_heftysLeaderboard.gameObject.SetActive(false);
            }

            base.OnOutroStart();
        }

        void OnPapasQuestRewardAnimationComplete()
        {
            m_alertBadgeObject.SetActive(true);
        }

        protected override void Update()
        {
            base.Update();

            // Once expired, this resets play to disabled every frame. That overrides a later
            // successful score result.
            if (m_challengeExpired == true)
            {
                m_playButton.interactable = false;
                return;
            }
            if (m_activeChallengeData != null)
            {
                if (ActiveChallengeData.timeRemaining != null)
                {
                    // A positive time updates the text; zero, negative or missing time ends the
                    // challenge.
                    if (ActiveChallengeData.timeRemaining.Value.TotalSeconds > 0)
                    {
                        m_challengeTimer.text = m_activeChallengeData.TimeRemainingText();
                    }
                    else
                    {
                        HandleChallengeExpired();
                    }
                }
                else
                {
                    HandleChallengeExpired();
                }
            }
        }

        void HandlePlayerScoresRetrievedFromServer(bool success)
        {
            if (!success)
            {
                // Outside victory flow the popup closes at once; in victory flow it waits until
                // the no-internet prompt closes.
                if (m_isVictoryFlow == false)
                {
                    OnCloseClicked();
                }

                NetworkServiceErrorHandler.CallGenericNoInternetEvent(HandleNoInternetPopupClosedCallback);
                return;
            }
            m_playButton.interactable = true;
        }

        void HandleNoInternetPopupClosedCallback()
        {
            if (m_isVictoryFlow == true)
            {
                OnCloseClicked();
            }
        }

        void HandlePlayButtonClick()
        {
            PlayButtonClickedEvent?.Invoke();
        }

        void HandleHomeButtonClick()
        {
            HomeButtonClickedEvent?.Invoke();
        }

        void HandleCollectButtonClick()
        {
            CollectButtonClickedEvent?.Invoke();
        }

        void HandleChallengeExpired()
        {
            // Builds the ended text with zero minutes and zero seconds from localized pieces.
            m_challengeTimer.text = Localization.GetText("EndedHChallenge") + " 0" +
                                    Localization.GetText("MinutesAbbreviation") + " 0" +
                                    Localization.GetText("SecondsAbbreviation");
            m_challengeExpired = true;
            m_challengeObjectiveText.text = Localization.GetText("Challenge_Ended");
            m_playButton.interactable = false;

            // Collect replaces home and play when a reward is due, and in victory flow regardless.
            // Otherwise the buttons stay as they were.
            if (ChallengeManager.ShouldRewardPlayerIfChallengeComplete())
            {
                m_homeButton.gameObject.SetActive(false);
                m_playButton.gameObject.SetActive(false);
                m_collectButton.gameObject.SetActive(true);
            }

            if (m_isVictoryFlow)
            {
                m_homeButton.gameObject.SetActive(false);
                m_playButton.gameObject.SetActive(false);
                m_collectButton.gameObject.SetActive(true);
            }
        }

        public void HandleFBLoginSuccess()
        {
            // Called from outside once Facebook login succeeds.
            m_nonFBStuff.SetActive(false);
        }
    }
}
