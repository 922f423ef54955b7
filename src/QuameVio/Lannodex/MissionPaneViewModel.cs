/*
 * Adapts a mission and the active challenge for the mission pane. Mission data, the next level and
 * the two click actions are fixed at construction. Challenge state and countdown text are read
 * from ActiveChallengeData on each get, so they change without rebuilding the view model. Play
 * clicks only forward to the given actions and do nothing when an action is null.
 */
using System;
using UnityEngine;

namespace QuameVio.Lannodex
{
    public class MissionPaneViewModel : IMissionPaneViewModel
    {
        private readonly IconDatabase m_iconDatabase;
        private readonly MissionInfo m_missionInfo;
        private readonly int m_levelToBePlayed;
        private readonly Action m_missionPlayButtonClicked;
        private readonly Action m_heftysPlayButtonClicked;

        /// <summary>
        /// levelToBePlayed is the next level number (highest completed index + 2).
        /// </summary>
        public MissionPaneViewModel(IconDatabase iconDatabase, MivilinDatabase mivilinDatabase, MissionInfo currentMissionInfo,
            int levelToBePlayed, Action missionPlayButtonClicked, Action heftysPlayButtonClicked)
        {
            m_iconDatabase = iconDatabase;
            m_missionInfo = currentMissionInfo;
            m_levelToBePlayed = levelToBePlayed;
            m_missionPlayButtonClicked = missionPlayButtonClicked;
            m_heftysPlayButtonClicked = heftysPlayButtonClicked;
        }

        public bool MissionExists
        {
            get { return m_missionInfo != null; }
        }

        public bool ChallengeExists
        {
            get
            {
                // A challenge counts only when it has data and a positive remaining time; a null
                // or zero remaining time hides it.
                return ActiveChallengeData.challengeData != null && ActiveChallengeData.timeRemaining.HasValue &&
                       ActiveChallengeData.timeRemaining.Value.TotalSeconds > 0;
            }
        }

        public string TimeRemainingTextForHeftys
        {
            get { return new ActiveChallengeData().TimeRemainingText(); }
        }

        public int LevelToBePlayed
        {
            get { return m_levelToBePlayed; }
        }

        public Sprite ObjectiveImage
        {
            // Null when there is no mission or no icon database; otherwise the icon is looked up
            // by the mission's character id.
            get { return MissionExists && m_iconDatabase ? m_iconDatabase.GetIcon(m_missionInfo.mivilinId) : null; }
        }

        public void HandleMissionPlayButtonClick()
        {
            if (m_missionPlayButtonClicked != null)
            {
                m_missionPlayButtonClicked();
            }
        }

        public void HandleHeftysPlayButtonClick()
        {
            if (m_heftysPlayButtonClicked != null)
            {
                m_heftysPlayButtonClicked();
            }
        }
    }
}
