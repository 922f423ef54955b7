/*
 * Confirm/cancel warning stating how many levels remain. SetNumberOfLevelsToGo stores the count,
 * and OnIntroStart refreshes the localized message and replaces every "[x]" in it, so the count
 * must be set before the intro.
 */
using UnityEngine;
using UnityEngine.UI;
using QuameVio.Frameworks.Localization;

namespace QuameVio.Lannodex
{
    public class MinimapLoseProgressWarningPopup : BubbleShooter.ConfirmCancelPopup
    {
        [SerializeField]
        private UITextLocalizer m_messageTextLocalizer;

        private int m_levelsToGo;

        public void SetNumberOfLevelsToGo(int levelsToGo)
        {
            m_levelsToGo = levelsToGo;
        }

        protected override void OnIntroStart()
        {
            base.OnIntroStart();
            m_messageTextLocalizer.RefreshText();
            m_messageTextLocalizer.text.text = m_messageTextLocalizer.text.text.Replace("[x]", m_levelsToGo.ToString());
        }
    }
}
