using System;
using QuameVio.Popups;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// A confirm popup with a cancel button. A click raises CancelEvent when someone listens,
    /// otherwise the popup service closes the popup.
    /// </summary>
    public class ConfirmCancelPopup : ConfirmPopup
    {
        [SerializeField]
        private Button m_cancelButton;

        public event Action CancelEvent;

        public override void ClearListeners()
        {
            CancelEvent = null;
            base.ClearListeners();
        }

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
            if (CancelEvent != null)
            {
                CancelEvent();
            }
            else
            {
                NewPopupService.Instance.ClosePopup(this);
            }
        }
    }
}
