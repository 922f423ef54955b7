/*
 * Lets a tooltip object expose its UITextLocalizer through a public field.
 */
using QuameVio.Frameworks.Localization;
using UnityEngine;

namespace QuameVio.ToolTips
{
    public class ToolTipText : MonoBehaviour
    {
        public UITextLocalizer toolTipText;
    }
}
