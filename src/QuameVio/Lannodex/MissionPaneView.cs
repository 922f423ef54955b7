/*
 * Shows the mission pane for its view model: the mission with its level and objective image, the
 * challenge with a live countdown, or a coming-soon panel. Each refresh or property change starts
 * SetDisplayRoutine. That routine makes the pane opaque and, a frame later, turns on exactly one
 * of the three objects based on MissionExists and ChallengeExists. While enabled, the play buttons
 * forward their clicks to the view model.
 */
using QuameVio.Frameworks.Localization;
using QuameVio.Windowing;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
    public class MissionPaneView : BaseView<IMissionPaneViewModel>
    {
        [SerializeField]
        private GameObject m_missionObject = null;
        [SerializeField]
        private GameObject m_missionComingSoonObject = null;
        [SerializeField]
        private GameObject m_heftysChallengeObject = null;
        [SerializeField]
        private CanvasGroup m_missionPaneCG = null;
        [SerializeField]
        private Image m_objectiveImage = null;
        [SerializeField]
        private Button m_missionPlayButton = null;
        [SerializeField]
        private Button m_heftysPlayButton = null;
        [SerializeField]
        private Text m_heftysChallengeTimer = null;
        [SerializeField]
        private Text m_missionMessageText = null;
        [SerializeField]
        private Text m_playButtonText = null;

        /// <summary>
        /// Start runs once before the first frame, so the pane begins hidden until something
        /// activates it.
        /// </summary>
        void Start()
        {
            //start off not active
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Paired with OnDisable so each enable adds exactly one listener per button.
        /// </summary>
        void OnEnable()
        {
            //Subscribing to the click event of the mission play button.
            if (m_missionPlayButton)
            {
                m_missionPlayButton.onClick.AddListener(this.HandleMissionPlayButtonClick);
            }

            //Subscribing to the click event of the heftys play button.
            if (m_heftysPlayButton)
            {
                m_heftysPlayButton.onClick.AddListener(this.HandleHeftysPlayButtonClick);
            }
        }

        void OnDisable()
        {
            if (m_missionPlayButton)
            {
                m_missionPlayButton.onClick.RemoveListener(this.HandleMissionPlayButtonClick);
            }
            if (m_heftysPlayButton)
            {
                m_heftysPlayButton.onClick.RemoveListener(this.HandleHeftysPlayButtonClick);
            }
        }

        /// <summary>
        /// Only makes the pane transparent; its objects and buttons stay active.
        /// </summary>
        public void HidePane()
        {
            m_missionPaneCG.alpha = 0f;
        }

        /// <summary>
        /// Polled every frame while a challenge exists. Otherwise the timer keeps whatever text was
        /// last set, such as the coming-soon text.
        /// </summary>
        void Update()
        {
            if (ViewModel.ChallengeExists)
            {
                m_heftysChallengeTimer.text = ViewModel.TimeRemainingTextForHeftys;
            }
        }

        /// <summary>
        /// Shows the pane and waits one frame before reading the view model. A mission takes
        /// precedence: the challenge object shows only when there is no mission.
        /// </summary>
        private System.Collections.IEnumerator SetDisplayRoutine()
        {
            //immediately show mission pane CG ("faded in" state)
            m_missionPaneCG.alpha = 1f;

            yield return null;

            if (ViewModel.MissionExists)
            {
                m_playButtonText.text = ViewModel.LevelToBePlayed.ToString();
                m_missionObject.SetActive(true);
                m_missionComingSoonObject.SetActive(false);
                m_heftysChallengeObject.SetActive(false);
                if (m_objectiveImage)
                {
                    m_objectiveImage.sprite = ViewModel.ObjectiveImage;
                }

                if (m_missionMessageText)
                {
                    m_missionMessageText.text = Localization.GetText("MissionPane_ObjectiveText");
                }
            }
            else
            {
                m_missionObject.SetActive(false);
                if (!ViewModel.ChallengeExists)
                {
                    m_missionComingSoonObject.SetActive(true);
                    m_heftysChallengeObject.SetActive(false);
                    // The timer text is reused for the coming-soon label; Update leaves it alone
                    // because no challenge exists.
                    m_heftysChallengeTimer.text = Localization.GetText("MiniMapEvent_ComingSoon");
                }
                else
                {
                    m_missionComingSoonObject.SetActive(false);
                    m_heftysChallengeObject.SetActive(true);
                }
            }

            // With neither a mission nor a challenge, only the coming-soon object stays on.
            if (!ViewModel.MissionExists && !ViewModel.ChallengeExists)
            {
                m_missionComingSoonObject.SetActive(true);
                m_missionObject.SetActive(false);
                m_heftysChallengeObject.SetActive(false);
            }
        }

        /// <summary>
        /// StartCoroutine needs an active GameObject. Each call starts a separate routine, so
        /// refreshes close together can overlap.
        /// </summary>
        protected override void RefreshView()
        {
            StartCoroutine(SetDisplayRoutine());
        }

        /// <summary>
        /// Any property key causes a full refresh.
        /// </summary>
        protected override void RefreshProperty(string key)
        {
            RefreshView();
        }

        private void HandleMissionPlayButtonClick()
        {
            ViewModel.HandleMissionPlayButtonClick();
        }

        private void HandleHeftysPlayButtonClick()
        {
            ViewModel.HandleHeftysPlayButtonClick();
        }
    }
}
