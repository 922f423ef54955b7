/*
 * On click, starts the next level flagged as a minimap level and loads the LannodexGameplay scene.
 */
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace QuameVio.Lannodex
{
    public class LannodexMinimapEventHUD : MonoBehaviour
    {
        public void OnClick()
        {
            BaseGameInitializer.StartLevel(HudPopups.NextLevelNumber, "isMiniMapLevel");
            SceneManager.LoadScene("LannodexGameplay");
        }
    }
}
