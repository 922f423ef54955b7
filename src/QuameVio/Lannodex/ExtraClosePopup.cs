/*
 * Close popup that lets any number of extra buttons trigger the same close handler, and wires them
 * only while the popup is enabled.
 */
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
    public class ExtraClosePopup : ClosePopup
    {
        [SerializeField] private Button[] m_closeButtons;

        protected override void OnEnable()
        {
            // Listeners are added before the base enable runs.
            for (int i = 0; i < m_closeButtons.Length; i++)
            {
                m_closeButtons[i].onClick.AddListener(OnCloseClicked);
            }
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // Each button gets one listener removed per disable, matching the one added per
            // enable.
            for (int i = 0; i < m_closeButtons.Length; i++)
            {
                m_closeButtons[i].onClick.RemoveListener(OnCloseClicked);
            }
        }
    }
}
