using System.Collections;
using QuameVio.BubbleShooter;
using QuameVio.Lannodex;
using QuameVio.Popups;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The mission popups at the collection's start. The shown mission is the one the save remembers
/// (missionShownId); it is in progress while it was not yet complete at the last visit, and its
/// items are its levels, from its start to its goal.
/// </summary>
public partial class CollectionStarter
{
    [SerializeField] private MivilinDatabase m_mivilinDatabase;
    [SerializeField] private CollectionNpcGraphicDatabase m_graphicDatabase;
    [SerializeField] private IconDatabase m_iconDatabase;

    /// <summary>
    /// This flag makes the save be read only once. The popups later write missionShownId and
    /// lastVisitLevelIndex, so a later read would see changed values.
    /// </summary>
    private bool m_stateRead;
    private MissionInfo m_shownMission;
    private MissionInfo m_currentMission;
    private int m_levelsDone;
    private int m_levelsDoneAtLastVisit;

    private static LannodexPlayerData PlayerData
    {
        get { return LannodexSaveService.Instance.playerData; }
    }

    /// <summary>
    /// Read once, before any popup changes the save.
    /// </summary>
    private void ReadState()
    {
        if (m_stateRead)
        {
            return;
        }
        m_stateRead = true;
        MissionService missionService = new MissionService(m_mivilinDatabase, m_graphicDatabase);
        m_shownMission = missionService.GetMissionInfo(PlayerData.missionShownId);
        m_currentMission = missionService.GetCurrentMissionInfo();
        // The save stores 0-based indices and adding 1 turns them into counts. An index of -1
        // gives 0 levels done.
        m_levelsDone = PlayerData.highestLevelCompletedIndex + 1;
        m_levelsDoneAtLastVisit = PlayerData.lastVisitLevelIndex + 1;
    }

    private bool GetMainMissionIsInProgress()
    {
        ReadState();
        // With goal level 10 and a last-visit index of 8, 9 levels were done, so the mission is
        // still in progress.
        return m_shownMission != null && m_levelsDoneAtLastVisit < m_shownMission.goalLevelNumber;
    }

    private bool GetItemsWereJustCollected()
    {
        ReadState();
        return m_levelsDone > m_levelsDoneAtLastVisit;
    }

    private bool GetAllItemsWereJustCollected()
    {
        ReadState();
        return m_shownMission != null && m_levelsDone >= m_shownMission.goalLevelNumber;
    }

    private IEnumerator ShowNewMainMissionPopup()
    {
        ReadState();
        if (m_currentMission != null)
        {
            MissionGoalPopup popup = NewPopupService.Instance.GetPopup<MissionGoalPopup>("MissionGoalPopup");
            if (popup != null)
            {
                popup.SetGoalLevel(m_currentMission.goalLevelNumber);
                popup.SetRewardSprite(m_iconDatabase ? m_iconDatabase.GetIcon(m_currentMission.mivilinId) : null);
                NewPopupService.Instance.OpenPopup(popup);
                yield return WaitUntilClosed(popup);
                // The new mission is remembered only after its popup closes, and only if the popup
                // exists.
                PlayerData.missionShownId = m_currentMission.mivilinId;
            }
        }
        // The visit is recorded even when no popup was shown.
        RememberVisit();
    }

    private IEnumerator ShowItemMissionProgress()
    {
        ReadState();
        ClosePopup popup = NewPopupService.Instance.GetPopup<ClosePopup>("MissionProgressPopup");
        if (popup != null)
        {
            // Both ends of the range are counted. With start 6 and goal 10, total is 5, and 8
            // levels done gives 3/5. done is clamped to 0..total.
            int total = m_shownMission.goalLevelNumber - m_shownMission.startLevelNumber + 1;
            int done = Mathf.Clamp(m_levelsDone - m_shownMission.startLevelNumber + 1, 0, total);
            NewPopupService.Instance.OpenPopup(popup);
            Text progressText = popup.GetComponentInChildren<Text>();
            if (progressText)
            {
                progressText.text = done + "/" + total;
            }
            yield return WaitUntilClosed(popup);
        }
        RememberVisit();
    }

    private IEnumerator ShowFindMivilinPopup()
    {
        ReadState();
        FtueOnePanelPopup popup = NewPopupService.Instance.GetPopup<FtueOnePanelPopup>("FtueOnePanelPopup");
        if (popup != null)
        {
            popup.InitPopup(new Ftue
            {
                titleId = "FindMivilin_Title",
                textId = "FindMivilin_Text",
                sprite = m_iconDatabase ? m_iconDatabase.GetIcon(m_shownMission.mivilinId) : null
            });
            NewPopupService.Instance.OpenPopup(popup);
            yield return WaitUntilClosed(popup);
        }
        RememberVisit();
    }

    /// <summary>
    /// This first waits for the popup to become active, then for it to turn inactive. If the popup
    /// never opens, the wait never ends.
    /// </summary>
    private static IEnumerator WaitUntilClosed(AnimatorPopup popup)
    {
        while (!popup.gameObject.activeSelf)
        {
            yield return null;
        }
        while (popup.gameObject.activeSelf)
        {
            yield return null;
        }
    }

    private void RememberVisit()
    {
        // The save keeps an index, so the next ReadState turns it back into the same count.
        PlayerData.lastVisitLevelIndex = m_levelsDone - 1;
        LannodexSaveService.Instance.Save();
    }
}
