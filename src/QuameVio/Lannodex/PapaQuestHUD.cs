/*
 * Button handler that opens the QuestPopup through HudPopups.
 */
using UnityEngine;

namespace QuameVio.Lannodex
{
    public class PapaQuestHUD : MonoBehaviour
    {
        public void PopQuestPopup()
        {
            HudPopups.Open("QuestPopup", null);
        }
    }
}
