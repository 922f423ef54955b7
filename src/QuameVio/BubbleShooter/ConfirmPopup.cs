using System;
using QuameVio.Popups;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// A close popup with a confirm button. A click raises ConfirmEvent when someone listens,
    /// otherwise the popup service closes the popup.
    /// </summary>
    public class ConfirmPopup : ClosePopup
    {
        [SerializeField]
        private Button m_confirmButton;

        public event Action ConfirmEvent;

        public override void ClearListeners()
        {
            ConfirmEvent = null;
            base.ClearListeners();
        }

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
            if (ConfirmEvent != null)
            {
                ConfirmEvent();
            }
            else
            {
                NewPopupService.Instance.ClosePopup(this);
            }
        }
    }
}
