/*
 * Confirm popup announcing a mission goal. SetRewardSprite changes the image at once, while
 * SetGoalLevel only stores the level. OnIntroStart refreshes the localized text and replaces every
 * "[x]" in it with that level, so the level must be set before the intro.
 */
using QuameVio.Frameworks.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
    public class MissionGoalPopup : BubbleShooter.ConfirmPopup
    {
        [SerializeField]
        private UITextLocalizer m_missionTextLocalizer;

        [SerializeField]
        private Image m_rewardImage;
        
        private int m_goalLevel;

        public void SetRewardSprite(Sprite rewardSprite)
        {
            m_rewardImage.sprite = rewardSprite;
        }

        public void SetGoalLevel(int levelNumber)
        {
            m_goalLevel = levelNumber;
        }

        protected override void OnIntroStart()
        {
            base.OnIntroStart();
            m_missionTextLocalizer.RefreshText();
            m_missionTextLocalizer.text.text = m_missionTextLocalizer.text.text.Replace("[x]", m_goalLevel.ToString());
        }
    }
}
