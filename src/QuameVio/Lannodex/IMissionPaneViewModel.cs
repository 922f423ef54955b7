/*
 * Contract for the mission pane: mission and challenge flags, Heftys countdown text, next level,
 * objective sprite and the two play-button handlers.
 */
using UnityEngine;

namespace QuameVio.Lannodex
{
    public interface IMissionPaneViewModel
    {
        bool MissionExists { get; }

        bool ChallengeExists { get; }

        string TimeRemainingTextForHeftys { get; }

        int LevelToBePlayed { get; }

        Sprite ObjectiveImage { get; }

        void HandleMissionPlayButtonClick();

        void HandleHeftysPlayButtonClick();
    }
}
