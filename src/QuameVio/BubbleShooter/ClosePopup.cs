/*
 * Gives an AnimatorPopup a close button. When the outro ends, NewPopupService calls
 * ClearListeners, so anyone handling CloseEvent must subscribe again for each showing.
 */
using System;
using QuameVio.Popups;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// A popup with a close button. A click raises CloseEvent when someone listens, otherwise the
    /// popup service closes the popup.
    /// </summary>
    public class ClosePopup : AnimatorPopup
    {
        [SerializeField]
        private Button m_closeButton;

        public event Action CloseEvent;

        public override void ClearListeners()
        {
            // This drops only the event's subscribers; the button's own listener stays, because
            // OnEnable and OnDisable manage it.
            CloseEvent = null;
            base.ClearListeners();
        }

        /// <summary>
        /// AnimatorPopup deactivates the popup after its outro, so a hidden popup gets no clicks
        /// and never subscribes twice.
        /// </summary>
        protected virtual void OnEnable()
        {
            if (m_closeButton)
            {
                m_closeButton.onClick.AddListener(OnCloseClicked);
            }
        }

        protected virtual void OnDisable()
        {
            if (m_closeButton)
            {
                m_closeButton.onClick.RemoveListener(OnCloseClicked);
            }
        }

        protected void OnCloseClicked()
        {
            if (CloseEvent != null)
            {
                CloseEvent();
            }
            else
            {
                NewPopupService.Instance.ClosePopup(this);
            }
        }
    }
}
