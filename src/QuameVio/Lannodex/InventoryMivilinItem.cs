/*
 * Drives one inventory slot: InitItem fills it from a data entry and starts an asynchronous
 * graphic load, and RemoveItem empties it. The counter m_loadCount is bumped by every RemoveItem,
 * so also by each InitItem, and each load captures its value. A load that finishes after a newer
 * one has started is discarded and its graphic destroyed. Lock state switches the locked and
 * unlocked objects and the place button together. Place clicks reach PlaceClickedEvent subscribers
 * only while the slot is enabled.
 */
using System;
using QuameVio.Frameworks.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
    /// <summary>
    /// One slot of the characters or decorations pane: name, graphic, lock state and place button.
    /// </summary>
    public class InventoryMivilinItem : MonoBehaviour
    {
        [SerializeField] private Text m_nameText;
        [SerializeField] private Transform m_graphicParent;
        [SerializeField] private Button m_placeButton;
        [SerializeField] private GameObject m_lockedObject;
        [SerializeField] private GameObject m_unlockedObject;
        [SerializeField] private GameObject m_storedMark;
        [SerializeField] private Animator m_animator;
        [SerializeField] private AudioClip m_unlockSfx;

        private CollectNpcGraphicController m_graphic;
        private bool m_isStored;
        private int m_loadCount;

        public event Action<InventoryMivilinItem> PlaceClickedEvent;

        public string NpcId { get; private set; }
        public bool InitDone { get; private set; }

        public bool IsStored
        {
            get { return m_isStored; }
            set
            {
                m_isStored = value;
                if (m_storedMark)
                {
                    m_storedMark.SetActive(value);
                }
            }
        }

        void OnEnable()
        {
            if (m_placeButton)
            {
                // The listener is added on enable and removed on disable, so repeated enabling
                // never stacks duplicate listeners.
                m_placeButton.onClick.AddListener(HandlePlaceClicked);
            }
        }

        void OnDisable()
        {
            if (m_placeButton)
            {
                m_placeButton.onClick.RemoveListener(HandlePlaceClicked);
            }
        }

        /// <summary>
        /// A slot filled again first drops its old graphic and place listeners.
        /// </summary>
        public void InitItem(MivilinData data)
        {
            // This also invalidates any load still in flight, and leaves NpcId and InitDone
            // cleared until the new graphic arrives.
            RemoveItem();
            NpcId = data.mivilinId;
            if (m_nameText)
            {
                m_nameText.text = Localization.GetText(data.nameId);
            }
            // Captured after RemoveItem has bumped the counter: a first InitItem loads with 1 and
            // a second with 2, so the first answer, carrying 1, no longer matches and is
            // destroyed.
            int load = m_loadCount;
            new CollectionNpcGraphicLoader(this).GetGraphicInstance(NpcId, graphic => HandleGraphicLoaded(load, graphic), m_graphicParent);
        }

        private void HandleGraphicLoaded(int load, CollectNpcGraphicController graphic)
        {
            // An answer for a load that RemoveItem cancelled is thrown away.
            if (load != m_loadCount)
            {
                if (graphic)
                {
                    Destroy(graphic.gameObject);
                }
                return;
            }
            // Only the newest load stores its graphic and marks the slot ready, so InitDone stays
            // false until that answer arrives.
            m_graphic = graphic;
            InitDone = true;
        }

        public void UnlockMivilin(bool showUnlockRoutine)
        {
            SetLocked(false);
            if (m_animator)
            {
                // IsNew follows the flag, so unlocking without the routine also clears an earlier
                // IsNew state.
                m_animator.SetBool("IsNew", showUnlockRoutine);
            }
        }

        public void LockMivilin()
        {
            SetLocked(true);
            // Locking also clears the stored flag, and the IsStored setter hides the stored mark.
            IsStored = false;
        }

        private void SetLocked(bool locked)
        {
            if (m_lockedObject)
            {
                m_lockedObject.SetActive(locked);
            }
            if (m_unlockedObject)
            {
                m_unlockedObject.SetActive(!locked);
            }
            if (m_placeButton)
            {
                m_placeButton.interactable = !locked;
            }
        }

        public void ShowUnlockSequence()
        {
            if (m_animator)
            {
                m_animator.SetTrigger("Unlock");
            }
            // The sound needs both a clip and an AudioManager instance; without either, only the
            // animation trigger fires.
            if (m_unlockSfx && AudioManager.instance != null)
            {
                AudioManager.instance.PlaySoundEffect(m_unlockSfx);
            }
        }

        public void RemoveItem()
        {
            m_loadCount++;
            NpcId = null;
            InitDone = false;
            if (m_graphic)
            {
                Destroy(m_graphic.gameObject);
            }
            m_graphic = null;
            // Dropping every subscriber here means a refilled slot must be subscribed again after
            // InitItem, because InitItem calls RemoveItem first.
            PlaceClickedEvent = null;
        }

        private void HandlePlaceClicked()
        {
            if (PlaceClickedEvent != null)
            {
                PlaceClickedEvent(this);
            }
        }
    }
}
