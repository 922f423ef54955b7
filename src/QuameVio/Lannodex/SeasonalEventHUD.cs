/*
 * Button handler that opens the SeasonalEventPopup through HudPopups.
 */
using UnityEngine;

namespace QuameVio.Lannodex
{
    public class SeasonalEventHUD : MonoBehaviour
    {
        public void OnClick()
        {
            HudPopups.Open("SeasonalEventPopup", null);
        }
    }
}
