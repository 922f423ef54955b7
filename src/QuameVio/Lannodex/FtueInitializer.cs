/*
 * Puts a Ftue's localized title and body text, and its sprite, into the panel fields that are
 * assigned. When okay is clicked, it closes m_popup through NewPopupService.
 */
using QuameVio.BubbleShooter;
using QuameVio.Frameworks.Localization;
using QuameVio.Popups;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
    /// <summary>
    /// Fills a tutorial panel; its okay button closes the popup that holds it.
    /// </summary>
    public class FtueInitializer : MonoBehaviour
    {
        [SerializeField] private Text m_titleText;
        [SerializeField] private Text m_bodyText;
        [SerializeField] private Image m_image;
        [SerializeField] private Button m_okayButton;
        [SerializeField] private AnimatorPopup m_popup;

        void OnEnable()
        {
            if (m_okayButton)
            {
                // Adding the listener in OnEnable and removing it in OnDisable keeps a single
                // listener across re-enables.
                m_okayButton.onClick.AddListener(HandleOkayClicked);
            }
        }

        void OnDisable()
        {
            if (m_okayButton)
            {
                m_okayButton.onClick.RemoveListener(HandleOkayClicked);
            }
        }

        public void Initialize(Ftue ftue)
        {
            if (m_titleText)
            {
                // A null or empty id shows an empty string, and an unknown id shows the id itself.
                m_titleText.text = Localization.GetText(ftue.titleId);
            }
            if (m_bodyText)
            {
                m_bodyText.text = Localization.GetText(ftue.textId);
            }
            // Without a sprite, the image keeps its current one.
            if (m_image && ftue.sprite)
            {
                m_image.sprite = ftue.sprite;
            }
        }

        private void HandleOkayClicked()
        {
            if (m_popup)
            {
                NewPopupService.Instance.ClosePopup(m_popup);
            }
        }
    }
}
