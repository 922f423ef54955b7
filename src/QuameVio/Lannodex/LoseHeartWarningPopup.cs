/*
 * Wires an extra back button to the inherited OnCloseClicked handler while enabled, and removes it
 * before the base popup disables itself.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
    public class LoseHeartWarningPopup : BubbleShooter.ConfirmCancelPopup
    {
        public Button m_goBackButton;

        protected override void OnEnable()
        {
            base.OnEnable();
            m_goBackButton.onClick.AddListener(OnCloseClicked);
        }

        protected override void OnDisable()
        {
            m_goBackButton.onClick.RemoveListener(OnCloseClicked);
            base.OnDisable();
        }
    }
}
