using QuameVio.Popups;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// A close popup with a confirm button. A click closes the popup.
    /// </summary>
    public class ConfirmPopup : ClosePopup
    {
        [SerializeField]
        private Button m_confirmButton;

        /// <summary>
        /// base runs first. The listener is added on enable and removed on disable, so reopening
        /// does not stack handlers.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_confirmButton)
            {
                m_confirmButton.onClick.AddListener(OnConfirmClicked);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            if (m_confirmButton)
            {
                m_confirmButton.onClick.RemoveListener(OnConfirmClicked);
            }
        }

        protected void OnConfirmClicked()
        {
            // Confirm only closes the popup. Callers see the same close as with the close button.
            NewPopupService.Instance.ClosePopup(this);
        }
    }
}
