using System;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// One pre-level booster toggle: its count, a lock mark and an active mark. Taps are only reported; the owner decides.
    /// </summary>
    public class BoosterButton : MonoBehaviour
    {
        [SerializeField]
        private Button m_button;

        [SerializeField]
        private Text m_quantityText;

        [SerializeField]
        private GameObject m_lockedObject;

        [SerializeField]
        private GameObject m_activeObject;

        private bool m_isLocked;
        private bool m_isBoosterActive;
        private bool m_enforced;
        private int m_quantity;

        public event Action Clicked;

        public bool isLocked
        {
            get { return m_isLocked; }
            set
            {
                m_isLocked = value;
                UpdateLook();
            }
        }

        public bool isBoosterActive
        {
            get { return m_isBoosterActive; }
            set
            {
                m_isBoosterActive = value || m_enforced;
                UpdateLook();
            }
        }

        public int quantity
        {
            get { return m_quantity; }
            set
            {
                m_quantity = value;
                UpdateLook();
            }
        }

        // Shown active and no longer toggled off by taps.
        public void EnforceActive()
        {
            m_enforced = true;
            isBoosterActive = true;
        }

        private void OnEnable()
        {
            m_button.onClick.AddListener(HandleClick);
        }

        private void OnDisable()
        {
            m_button.onClick.RemoveListener(HandleClick);
        }

        private void HandleClick()
        {
            // Like a click on a non-interactable button, a locked or enforced booster reports nothing.
            if (Clicked != null && !m_isLocked && !m_enforced)
            {
                Clicked();
            }
        }

        private void UpdateLook()
        {
            m_button.interactable = !m_isLocked && !m_enforced;
            m_lockedObject.SetActive(m_isLocked);
            m_activeObject.SetActive(m_isBoosterActive && !m_isLocked);
            m_quantityText.text = m_quantity.ToString();
        }
    }
}
