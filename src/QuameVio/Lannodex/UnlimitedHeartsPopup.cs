/*
 * Shows the time left on unlimited hearts as a countdown and confirms itself once that period has
 * ended. Init must supply the heart service before the popup is on, since every Update while on
 * reads it.
 */
using QuameVio.BubbleShooter;
using QuameVio.ExampleProject;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
    public class UnlimitedHeartsPopup : ConfirmPopup
    {
        [SerializeField]
        private Text m_timerText;
        
        private HeartService m_heartService;

        public void Init(HeartService heartService)
        {
            m_heartService = heartService;
        }

        protected override void Update()
        {
            base.Update();
            if (!isOn)
            {
                return;
            }

            UpdateCountdownText();
            
            // The confirm fires only when no intro or outro transition is running, so an expiry
            // during one is handled on a later frame.
            if (!m_heartService.unlimitedHeartsActive && !isTransitioningIn && !isTransitioningOut)
            {
                OnConfirmClicked();
            }
        }

        private void UpdateCountdownText()
        {
            if (m_heartService.unlimitedHeartsActive)
            {
                // A null time left leaves the previous text in place.
                if (m_heartService.unlimitedHeartsTimeLeft != null)
                {
                    System.TimeSpan timeSpan = m_heartService.unlimitedHeartsTimeLeft.Value;
                    // Hours are shown only when at least one is left, whole days counted in them,
                    // so at 1 day 2 h the text reads 26:mm:ss.
                    if (timeSpan.TotalHours >= 1)
                    {
                        m_timerText.text = string.Format("{0:00}:{1:00}:{2:00}", (int)timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds);
                    }
                    else
                    {
                        // Under one hour only minutes and seconds show, so 5 min 7 s reads 05:07.
                        m_timerText.text = string.Format("{0:00}:{1:00}", timeSpan.Minutes, timeSpan.Seconds);
                    }
                }
            }
            else
            {
                // Once the period has ended the text reads 00:00.
                m_timerText.text = string.Format("{0:00}:{1:00}", 0, 0);
            }
        }
    }
}
