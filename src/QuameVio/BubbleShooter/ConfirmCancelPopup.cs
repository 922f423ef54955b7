using QuameVio.Popups;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// A confirm popup with a cancel button. A click closes the popup.
    /// </summary>
    public class ConfirmCancelPopup : ConfirmPopup
    {
        [SerializeField]
        private Button m_cancelButton;

        /// <summary>
        /// base runs first. The listener is added on enable and removed on disable, so reopening
        /// does not stack handlers.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_cancelButton)
            {
                m_cancelButton.onClick.AddListener(OnCancelClicked);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            if (m_cancelButton)
            {
                m_cancelButton.onClick.RemoveListener(OnCancelClicked);
            }
        }

        protected void OnCancelClicked()
        {
            // Cancel closes the popup the same way confirm does. It reports no separate result.
            NewPopupService.Instance.ClosePopup(this);
        }
    }
}
