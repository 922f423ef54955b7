using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace QuameVio.Lannodex
{
    public class PapaQuestHUD : MonoBehaviour
    {
        public void PopQuestPopup()
        {
            HudPopups.Open("QuestPopup", null);
        }
    }

    public class LannodexMinimapEventHUD : MonoBehaviour
    {
        public void OnClick()
        {
            BaseGameInitializer.StartLevel(HudPopups.NextLevelNumber, "isMiniMapLevel");
            SceneManager.LoadScene("LannodexGameplay");
        }
    }

    public class SeasonalEventHUD : MonoBehaviour
    {
        public void OnClick()
        {
            HudPopups.Open("SeasonalEventPopup", null);
        }
    }

    public class IamSaleButton : MonoBehaviour
    {
        public void ShowIAM()
        {
            Sony.IAM.Request("iam.sale", null, () => HudPopups.Open("SalePopup", null));
        }
    }
}
