/*
 * Builds the data for the lannodex pane from two databases and the saved player data, and relays
 * actions from the view. The constructor stores its inputs, then splits the graphic database's
 * entries into a mission list and a non-mission list. It then works out which ids are unlocked and
 * which one was newly unlocked, and writes the unlocked ids back into the save data as the seen
 * set. The view reads these results, calls PlaceMivilin to forward a place click to the
 * constructor's callback, and calls InfoButtonClicked to start a chain of two popups, each opened
 * when the one before closes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using QuameVio.Popups;
using QuameVio.Lannodex;
using QuameVio.Windowing;

/// <Summary>
/// This pane shows the collected lannodex and the not yet collected.
/// </Summary>
public class LannodexPaneViewModel : BaseViewModel, ILannodexPaneViewModel
{
    private MivilinDatabase m_mivilinDb;

    private CollectionNpcGraphicDatabase m_graphicDatabase;

    private List<MivilinData> m_orderedMissionLannodexList;
    private List<MivilinData> m_orderedEventLannodexList;

    /// <summary>
    /// Ids from both ordered lists that are unlocked, in mission-then-event order; the same list
    /// object is returned by GetUnlockedLannodexList and stored as the seen inventory.
    /// </summary>
    private List<string> m_unlockedLannodexList;

    /// <summary>
    /// Stays empty when every unlocked id was already in the seen inventory.
    /// </summary>
    private string m_recentlyUnlockedMivilinId = string.Empty;

    private bool m_shouldBadge;

    public LannodexPaneViewModel(MivilinDatabase _mivilinDatabase, CollectionNpcGraphicDatabase _graphicDatabase, 
                                bool _shouldBadge, Action<InventoryMivilinItem> _npcPlaceActionEvent)
    {

        // Assigned rather than added, so the pane holds only this one callback; a null argument
        // leaves PlaceMivilin doing nothing.
        NpcPlaceAction = _npcPlaceActionEvent;
        MivilinDb = _mivilinDatabase;
        GraphicDatabase = _graphicDatabase;
        m_shouldBadge = _shouldBadge;

        // Must run before CreateUnlockedLannodexList, which walks the lists it builds.
        CreateLannodexList();
        CreateUnlockedLannodexList();
    }

    private MivilinDatabase MivilinDb
    {
        get { return m_mivilinDb; }
        set { SetProperty(ref m_mivilinDb, value); }
    }

    private CollectionNpcGraphicDatabase GraphicDatabase
    {
        get { return m_graphicDatabase; }
        set { SetProperty(ref m_graphicDatabase, value); }
    }

    public List<MivilinData> OrderedMissionLannodexList
    {
        get { return m_orderedMissionLannodexList; }
    }

    public List<MivilinData> OrderedEventLannodexList
    {
        get { return m_orderedEventLannodexList; }
    }

    public string RecentlyUnlockedMivilinId
    {
        get { return m_recentlyUnlockedMivilinId; }
    }

    public PlacematModel Model
    {
        // Read from the save service on every access, so it gives the current placemat positions
        // rather than a value taken at construction.
        get { return LannodexSaveService.Instance.playerData.placematPositions; }
    }

    public bool ShouldBadge
    {
        get { return m_shouldBadge; }
    }

    private event Action<InventoryMivilinItem> NpcPlaceAction;

    private void CreateLannodexList()
    {
        m_orderedMissionLannodexList = new List<MivilinData>();
        m_orderedEventLannodexList = new List<MivilinData>();

        InitializeMissionLannodex();
        InitializeEventLannodex();
    }
    
    private void InitializeMissionLannodex()
    {
        //This is the creation of the Mivilin panel view models. This is based around the GraphicDatabase setup, which is read from the list of Mivilin graphics from the Unity project.
        int carouselAssets = GraphicDatabase.npcGraphicData.Length;
        // Graphic database order sets the pane order; an entry is kept only if its id resolves in
        // the mivilin database, it unlocks by mission, it is of the mivilin NPC type and the
        // database reports the NPC as existing.
        for (int i = 0; i < carouselAssets; i++)
        {
            MivilinData mivilinData = null;
            if (MivilinDb.TryGetData(GraphicDatabase.npcGraphicData[i].npcId, out mivilinData))
            {
                if (mivilinData.mivilinUnlockType == MivilinUnlockType.MISSION &&
                    mivilinData.npcType == NpcType.MIVILIN)
                {
                    if (MivilinDb.NpcExists(mivilinData.mivilinId))
                    {
                        m_orderedMissionLannodexList.Add(mivilinData);
                    }
                }
            }
        }
    }
    
    private void InitializeEventLannodex()
    {
        //This is the creation of the Mivilin panel view models. This is based around the GraphicDatabase setup, which is read from the list of Mivilin graphics from the Unity project.
        int carouselAssets = m_graphicDatabase.npcGraphicData.Length;
        for (int i = 0; i < carouselAssets; i++)
        {
            MivilinData mivilinData = null;
            if (MivilinDb.TryGetData(m_graphicDatabase.npcGraphicData[i].npcId, out mivilinData))
            {
                // Same filter as InitializeMissionLannodex with the unlock-type test inverted, so
                // every unlock type other than mission lands here and no entry lands in both
                // lists.
                if (mivilinData.mivilinUnlockType != MivilinUnlockType.MISSION &&
                    mivilinData.npcType == NpcType.MIVILIN)
                {
                    if (MivilinDb.NpcExists(mivilinData.mivilinId))
                    {
                        m_orderedEventLannodexList.Add(mivilinData);
                    }
                }
            }
        }
    }

    private void CreateUnlockedLannodexList()
    {
        m_unlockedLannodexList = new List<string>();

        LannodexSaveService lannodexSaveService = LannodexSaveService.Instance;
        List<string> unlockedLannodexList = lannodexSaveService.playerData.unlockedNPCs;
        // Passes one past the highest completed level index, so with index 4 the call receives 5.
        List<string> collectedLannodex = MivilinDb.GetCollectedNpcIds(lannodexSaveService.playerData.highestLevelCompletedIndex + 1, null);
        // Mission entries come before event entries, which fixes both the order of the unlocked
        // list and which unseen id is kept last.
        List<MivilinData> listOfAllLannodexData = new List<MivilinData>(m_orderedMissionLannodexList);
        listOfAllLannodexData.AddRange(m_orderedEventLannodexList);
            
        for (int i = 0; i < listOfAllLannodexData.Count; i++)
        {
            string listedMivilinId = listOfAllLannodexData[i].mivilinId;
            // An id counts as unlocked if it is in either the saved unlocked list or the collected
            // list; an id listed twice in the ordered lists is added twice.
            if (unlockedLannodexList.Contains(listedMivilinId)
             || collectedLannodex.Contains(listedMivilinId))
            {
                if (!LannodexSaveService.Instance.playerData.lannodexSeenInventory.Contains(listedMivilinId))
                {
                    // Later matches overwrite earlier ones: with unseen unlocked ids A then C in
                    // list order, C is kept.
                    m_recentlyUnlockedMivilinId = listedMivilinId;
                }

                m_unlockedLannodexList.Add(listedMivilinId);
            }
        }
        // Replaces the seen inventory with the current unlocked ids, so on the next construction
        // only ids unlocked after this point can become the recent id.
        lannodexSaveService.playerData.lannodexSeenInventory = m_unlockedLannodexList;
    }

    public void PlaceMivilin(InventoryMivilinItem npcItem)
    {
        if (NpcPlaceAction != null)
        {
            NpcPlaceAction(npcItem);
        }
    }

    public List<string> GetUnlockedLannodexList()
    {
        return m_unlockedLannodexList;
    }

    public void InfoButtonClicked()
    {
        FtueStoreMivilinPopUp ftueStoreMivilinPopUpPopup = NewPopupService.Instance.GetPopup<FtueStoreMivilinPopUp>("FtueStoreMivilinPopUp");
        if (ftueStoreMivilinPopUpPopup != null)
        {
            // Removing before adding keeps a single close handler when the info button is pressed
            // more than once.
            ftueStoreMivilinPopUpPopup.CloseEvent -= FtueStoreMivilinPopUpOnCloseEvent;
            ftueStoreMivilinPopUpPopup.CloseEvent += FtueStoreMivilinPopUpOnCloseEvent;
            NewPopupService.Instance.OpenAndGoToFrontOfQueue(ftueStoreMivilinPopUpPopup);
        }
    }

    /// <summary>
    /// Runs when the store popup closes: it detaches itself, closes that popup and moves on to the
    /// place popup, which is opened even if the store popup could not be fetched here.
    /// </summary>
    private void FtueStoreMivilinPopUpOnCloseEvent()
    {
        FtueStoreMivilinPopUp ftueStoreMivilinPopUpPopup = NewPopupService.Instance.GetPopup<FtueStoreMivilinPopUp>("FtueStoreMivilinPopUp");
        if (ftueStoreMivilinPopUpPopup != null)
        {
            ftueStoreMivilinPopUpPopup.CloseEvent -= FtueStoreMivilinPopUpOnCloseEvent;
            NewPopupService.Instance.ClosePopup(ftueStoreMivilinPopUpPopup);
        }
        
        OpenFtuePlacePopup();
    }

    private void OpenFtuePlacePopup()
    {
        FtuePlaceMivilinPopup ftuePlaceMivilinPopup = NewPopupService.Instance.GetPopup<FtuePlaceMivilinPopup>("FtuePlaceMivilinPopUp");
        if (ftuePlaceMivilinPopup != null)
        {
            ftuePlaceMivilinPopup.CloseEvent -= FtuePlaceMivilinPopupOnCloseEvent;
            ftuePlaceMivilinPopup.CloseEvent += FtuePlaceMivilinPopupOnCloseEvent;
            NewPopupService.Instance.OpenAndGoToFrontOfQueue(ftuePlaceMivilinPopup);
        }
    }

    /// <summary>
    /// Ends the chain: it only detaches and closes, opening nothing further.
    /// </summary>
    private void FtuePlaceMivilinPopupOnCloseEvent()
    {
        FtuePlaceMivilinPopup ftuePlaceMivilinPopup = NewPopupService.Instance.GetPopup<FtuePlaceMivilinPopup>("FtuePlaceMivilinPopUp");
        if (ftuePlaceMivilinPopup != null)
        {
            ftuePlaceMivilinPopup.CloseEvent -= FtuePlaceMivilinPopupOnCloseEvent;
            NewPopupService.Instance.ClosePopup(ftuePlaceMivilinPopup);
        }
    }
}
