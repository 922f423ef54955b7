/*
 * Builds two things. The first is the collection HUD's extra components, placed under the given
 * HUD transform. The second is the gameplay scene: shared services, an inventory at the root, a
 * game object with a booster HUD of four buttons and a level label, then the popups.
 */
using QuameVio.BubbleShooter;
using QuameVio.Lannodex;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// The collection screen's other HUD pieces that deeplinks reach.
        /// </summary>
        static void BuildCollectionHuds(Transform hud)
        {
            // Each component is added under the HUD with no further wiring.
            Add<MivilinInventory>("MivilinInventory", hud);
            Add<PapaQuestHUD>("PapaQuestHUD", hud);
            Add<LannodexMinimapEventHUD>("LannodexMinimapEventHUD", hud);
            Add<SeasonalEventHUD>("SeasonalEventHUD", hud);
            Add<IamSaleButton>("IamSaleButton", hud);
        }

        /// <summary>
        /// The gameplay scene holds only what this fragment reaches: the pre-level booster panel
        /// and the game object that answers it.
        /// </summary>
        static void BuildGameplay()
        {
            var mivilinDb = Resources.Load<MivilinDatabase>("MivilinDatabase");
            var iconDb = Resources.Load<IconDatabase>("IconDatabase");
            BuildServices();
            // In this scene the inventory sits at the root, while in the collection scene it goes
            // under the HUD.
            Add<MivilinInventory>("MivilinInventory", null);

            var game = Add<LannodexActualGame>("LannodexActualGame", null);
            var boosters = Add<LevelInfoBoosterHud>("LevelInfoBoosterHud", game.transform);
            // The booster database is loaded inline and goes only to this HUD.
            Set(boosters, "m_boosterDatabase", Resources.Load<BoosterDatabase>("BoosterDatabase"));
            Set(boosters, "m_aimlineButton", BoosterButton("AimlineButton", boosters.transform));
            Set(boosters, "m_queueExtendButton", BoosterButton("QueueExtendButton", boosters.transform));
            Set(boosters, "m_superFillButton", BoosterButton("SuperFillButton", boosters.transform));
            Set(boosters, "m_moreBubblesButton", BoosterButton("MoreBubblesButton", boosters.transform));
            // The game receives the booster HUD after all four buttons are in place.
            Set(game, "m_levelInfoBoosterHud", boosters);
            Set(game, "m_levelNumberText", Label("LevelNumberText", game.transform, string.Empty));

            BuildPopups(mivilinDb, iconDb);
        }

        /// <summary>
        /// Builds a Button and puts a BoosterButton component on the same object. That component is
        /// given the button, a quantity label, and locked and active objects created with the false
        /// flag.
        /// </summary>
        static BoosterButton BoosterButton(string name, Transform parent)
        {
            var button = Button(name, parent);
            var booster = button.gameObject.AddComponent<BoosterButton>();
            Set(booster, "m_button", button);
            Set(booster, "m_quantityText", Label("QuantityText", button.transform));
            Set(booster, "m_lockedObject", Go("LockedObject", button.transform, false));
            Set(booster, "m_activeObject", Go("ActiveObject", button.transform, false));
            return booster;
        }
    }
}
