using System.Collections.Generic;
using QuameVio.BubbleShooter;
using UnityEngine;

namespace QuameVio.Popups
{
    /// <summary>
    /// Opens and closes the popups under it. Popups are its children, inactive until opened, and
    /// are looked up by object name. OpenPopups lists the open ones, front first.
    /// </summary>
    public class NewPopupService : MonoBehaviour
    {
        private readonly List<AnimatorPopup> m_openPopups = new List<AnimatorPopup>();

        public static NewPopupService Instance { get; private set; }

        public List<AnimatorPopup> OpenPopups
        {
            get { return m_openPopups; }
        }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>
        /// Returns the component T on the child named popupName, or null when there is none.
        /// </summary>
        public T GetPopup<T>(string popupName)
        {
            Transform popupTransform = FindChild(transform, popupName);
            if (popupTransform == null)
            {
                LogIt.Error(this, "No popup named " + popupName);
                return default(T);
            }

            T popup = popupTransform.GetComponent<T>();
            if ((popup as Object) == null)
            {
                LogIt.Error(this, "Popup " + popupName + " has no " + typeof(T).Name);
                return default(T);
            }
            return popup;
        }

        /// <summary>
        /// Opens the popup at the back of the open list.
        /// </summary>
        public void OpenPopup(AnimatorPopup popup)
        {
            if (popup == null)
            {
                LogIt.Error(this, "Cannot open a null popup");
                return;
            }
            if (!m_openPopups.Contains(popup))
            {
                m_openPopups.Add(popup);
                popup.Open();
            }
        }

        /// <summary>
        /// Opens the popup at the front of the open list, or moves it there when already open.
        /// </summary>
        public void OpenAndGoToFrontOfQueue(AnimatorPopup popup)
        {
            if (popup == null)
            {
                LogIt.Error(this, "Cannot open a null popup");
                return;
            }
            if (m_openPopups.Remove(popup))
            {
                m_openPopups.Insert(0, popup);
                return;
            }
            m_openPopups.Insert(0, popup);
            popup.Open();
        }

        /// <summary>
        /// Starts the popup's outro; it leaves the open list at once. Its listeners are cleared
        /// when the outro ends.
        /// </summary>
        public void ClosePopup(AnimatorPopup popup)
        {
            if (popup == null)
            {
                LogIt.Error(this, "Cannot close a null popup");
                return;
            }
            if (!m_openPopups.Remove(popup))
            {
                LogIt.Warn(this, "Popup " + popup.name + " is not open");
                return;
            }
            popup.Close(HandleOutroEnded);
        }

        public void CloseAllPopups()
        {
            List<AnimatorPopup> popups = new List<AnimatorPopup>(m_openPopups);
            for (int i = 0; i < popups.Count; i++)
            {
                ClosePopup(popups[i]);
            }
        }

        private void HandleOutroEnded(AnimatorPopup popup)
        {
            popup.ClearListeners();
        }

        private static Transform FindChild(Transform parent, string childName)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                if (child.name == childName)
                {
                    return child;
                }
            }
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform found = FindChild(parent.GetChild(i), childName);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
