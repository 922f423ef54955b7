/*
 * Sets up the gameplay scene's pre-level booster panel. On Start it labels the level with minimap
 * or challenge suffixes, hands the panel the saved player data and refreshes its counts. It then
 * wires each of the four toggle requests to flip its flag through Toggle. The public methods
 * answer deeplink and purchase outcomes by opening popups, granting the booster first where one is
 * involved.
 */
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
    /// <summary>
    /// The gameplay scene's game: it feeds the pre-level booster panel and answers its taps and the deeplinks' dialogs.
    /// </summary>
    public class LannodexActualGame : MonoBehaviour
    {
        [SerializeField]
        private LevelInfoBoosterHud m_levelInfoBoosterHud;

        [SerializeField]
        private Text m_levelNumberText;

        private void Start()
        {
            if (m_levelNumberText)
            {
                // For example, level 7 configured as a challenge reads "Level 7 (challenge)"; both
                // suffixes can appear together.
                m_levelNumberText.text = "Level " + BaseGameInitializer.LevelNumber
                    + (BaseGameInitializer.GetLevelConfiguration("isMiniMapLevel", false) ? " (minimap)" : string.Empty)
                    + (BaseGameInitializer.GetLevelConfiguration("isChallengeLevel", false) ? " (challenge)" : string.Empty);
            }

            m_levelInfoBoosterHud.playerData = LannodexSaveService.Instance.playerData;
            m_levelInfoBoosterHud.UpdateInventoryCount();
            // Each handler rewrites the flag from its current value and inventory count, so
            // tapping an active booster turns it off, and tapping an inactive booster with a count
            // of zero leaves it off.
            m_levelInfoBoosterHud.AimlineToggleRequested += () =>
                m_levelInfoBoosterHud.aimlineIsOn = Toggle(m_levelInfoBoosterHud.aimlineIsOn, m_levelInfoBoosterHud.aimlineInvCount);
            m_levelInfoBoosterHud.MoreBubblesRequested += () =>
                m_levelInfoBoosterHud.moreBubblesIsOn = Toggle(m_levelInfoBoosterHud.moreBubblesIsOn, m_levelInfoBoosterHud.moreBubblesInvCount);
            m_levelInfoBoosterHud.QueueExtendToggleRequested += () =>
                m_levelInfoBoosterHud.queueExtenderIsOn = Toggle(m_levelInfoBoosterHud.queueExtenderIsOn, m_levelInfoBoosterHud.queueExtendInvCount);
            m_levelInfoBoosterHud.SuperFillToggleRequested += () =>
                m_levelInfoBoosterHud.superFillIsOn = Toggle(m_levelInfoBoosterHud.superFillIsOn, m_levelInfoBoosterHud.superFillInvCount);
        }

        public void OpenBoosterGrantedPopup(BoosterType booster, int amount)
        {
            HudPopups.GrantBooster(booster, amount);
            // Counts are refreshed after the grant so the panel reflects the new amount.
            m_levelInfoBoosterHud.UpdateInventoryCount();
            HudPopups.Open("BoosterGrantedPopup", HudPopups.BoosterText(booster, amount));
        }

        public void OpenPurchaseFailedPopup()
        {
            HudPopups.Open("PurchaseFailedPopup", null);
        }

        public void OpenCoinStoreFromDeeplink()
        {
            HudPopups.Open("CoinShopPopup", null, true);
        }

        // A booster is switched on only when the player has one; locked buttons take no taps.
        private static bool Toggle(bool isOn, int quantity)
        {
            return !isOn && quantity > 0;
        }
    }
}
