/*
 * Writes the localized text for an id into a UI Text, both on enable and whenever the id is set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Frameworks.Localization
{
    /// <summary>
    /// Shows the localized text of its id in a Text; setting the id refreshes the text.
    /// </summary>
    public class UITextLocalizer : MonoBehaviour
    {
        public Text text;

        [SerializeField]
        private string m_id;

        public string id
        {
            get { return m_id; }
            set
            {
                m_id = value;
                RefreshText();
            }
        }

        private void OnEnable()
        {
            // An empty id is skipped on enable, but the id setter refreshes even when the id is
            // set empty, which shows an empty string.
            if (!string.IsNullOrEmpty(m_id))
            {
                RefreshText();
            }
        }

        public void RefreshText()
        {
            if (text == null)
            {
                // The Text found here is kept in the field for later refreshes.
                text = GetComponent<Text>();
            }
            if (text == null)
            {
                LogIt.Error(this, "No Text to localize " + m_id);
                return;
            }
            text.text = Localization.GetText(m_id);
        }
    }
}
