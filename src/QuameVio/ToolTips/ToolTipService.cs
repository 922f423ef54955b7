/*
 * Shows tooltip children of this object for a limited time: GetToolTip finds one by name, OpenAt
 * places and activates it and stores Time.time plus m_showSeconds as its hide time, and Update
 * deactivates each one whose time has come. Awake sets the static instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.ToolTips
{
    /// <summary>
    /// Tooltips are children of this object, looked up by object name; an opened one hides itself
    /// after a few seconds.
    /// </summary>
    public class ToolTipService : MonoBehaviour
    {
        public static ToolTipService instance;

        [SerializeField] private float m_showSeconds = 3f;

        private readonly Dictionary<ToolTipText, float> m_hideTimes = new Dictionary<ToolTipText, float>();

        void Awake()
        {
            instance = this;
        }

        public T GetToolTip<T>(string toolTipName)
        {
            // Only direct children are checked, and the first name match wins, even when it has no
            // T component.
            foreach (Transform child in transform)
            {
                if (child.name == toolTipName)
                {
                    return child.GetComponent<T>();
                }
            }
            LogIt.Error(this, "No tooltip named " + toolTipName);
            return default(T);
        }

        public void OpenAt(ToolTipText toolTip, Vector3 worldPosition)
        {
            if (toolTip == null)
            {
                return;
            }
            toolTip.transform.position = worldPosition;
            toolTip.gameObject.SetActive(true);
            // Reopening overwrites the entry and so restarts the timer: a tooltip opened at 10 and
            // again at 12, with 3 seconds, hides at 15.
            m_hideTimes[toolTip] = Time.time + m_showSeconds;
        }

        void Update()
        {
            List<ToolTipText> expired = null;
            // Expired keys are gathered first and removed after the loop, because changing the
            // dictionary while enumerating it throws.
            foreach (KeyValuePair<ToolTipText, float> entry in m_hideTimes)
            {
                if (Time.time >= entry.Value)
                {
                    (expired = expired ?? new List<ToolTipText>()).Add(entry.Key);
                }
            }
            if (expired == null)
            {
                return;
            }
            foreach (ToolTipText toolTip in expired)
            {
                m_hideTimes.Remove(toolTip);
                if (toolTip)
                {
                    toolTip.gameObject.SetActive(false);
                }
            }
        }
    }
}
