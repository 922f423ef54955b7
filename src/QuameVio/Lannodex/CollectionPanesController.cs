/*
 * Drives the collection screen's sliding pane and its four tabs: mission, lannodex, decorations
 * and locations. Tab clicks go through SwitchOrOpenPane, which sets the animator flag through
 * OpenPane or ClosePane and swaps which pane view is active, building a fresh view model each time
 * a pane is shown. m_lastOpenedTab and m_isPaneOpen are shared state. Closing starts
 * WaitForPaneClose, which hides the last content once the animator reaches its idle-out state, and
 * reopening stops that wait. Badges are set from save data in Start and cleared when their pane is
 * hidden. Placing an NPC from the lannodex or decorations pane closes the pane, flies an animation
 * to the placemat marker, and then adds the NPC to the placemat model.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using QuameVio.Lannodex.Collection;
using QuameVio.ToolTips;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
    public class CollectionPanesController : MonoBehaviour
    {
        /// <summary>
        /// NONE means no pane content is active. It is the start value and the value
        /// WaitForPaneClose resets to.
        /// </summary>
        enum Tabs {MISSION, LANNODEX, DECORATION, LOCATION, NONE}

        /// <summary>
        /// Animator bool that OpenPane sets to true and ClosePane sets to false.
        /// </summary>
        const string PANESLIDINGKEY = "SlideIn";
        /// <summary>
        /// Full path hash of the base-layer state that WaitForPaneClose polls for before it hides
        /// the pane content.
        /// </summary>
        private static int idleOutState = Animator.StringToHash("Base Layer.IdleOut");

        [SerializeField]
        private Button m_lannodexTabButton;
        [SerializeField]
        private LannodexPaneView m_lannodexPaneView;

        [SerializeField]
        private Button m_decorationsTabButton;
        [SerializeField]
        private DecorationsPaneView m_decorationsPaneView;

        [SerializeField]
        private Button m_locationsTabButton;
        [SerializeField]
        private LocationsPaneView m_locationsPaneView;

        [SerializeField]
        private Button m_missionTabButton;
        [SerializeField]
        private MissionPaneView m_missionPaneView;

        [SerializeField]
        private Animator m_paneAnimator;

        /// <summary>
        /// Passed to the lannodex and decorations view models each time one of those panes is
        /// shown.
        /// </summary>
        [SerializeField]
        private CollectionNpcGraphicDatabase m_collectionNpcGraphicDb;

        [SerializeField]
        private Button m_closeButton;

        [SerializeField]
        private Button m_closeScrimButton;

        /// <summary>
        /// The tab whose content is currently active. It keeps its value after ClosePane until
        /// WaitForPaneClose finishes, so the content stays visible while the pane animates out.
        /// </summary>
        private Tabs m_lastOpenedTab = Tabs.NONE;
        private bool m_isPaneOpen;
        /// <summary>
        /// Handle of the pending close wait, kept so that OpenPane can stop it.
        /// </summary>
        private Coroutine m_waitForPaneCloseRoutine;

        [SerializeField]
        private CollectionHudManager m_collectionHudManager;

        /// <summary>
        /// Found lazily in ShowLocationsPane and passed to each new locations view model.
        /// </summary>
        private PlayMakerFSM m_collectionFsm;

        [SerializeField]
        private GameObject m_lannodexTabBadge;
        [SerializeField]
        private GameObject m_decorationsTabBadge;
        [SerializeField]
        private GameObject m_locationsTabBadge;

        /// <summary>
        /// InitPanes sets this when winterLocation is unlocked but unseen. It is cleared after the
        /// next locations view model receives it, so each setting requests the first-time screen
        /// once.
        /// </summary>
        private bool m_shouldShowLocationFTUE;
        public bool ShouldShowLocationFTUE
        {
            get { return m_shouldShowLocationFTUE; }
            set { m_shouldShowLocationFTUE = value; }
        }

        public Transform GetTransformOfLannodexTab()
        {
            return m_lannodexTabButton.transform;
        }

        public Transform GetTransformOfMissionTab()
        {
            return m_missionTabButton.transform;
        }

        public Transform GetTransformOfDecorationsTab()
        {
            return m_decorationsTabButton.transform;
        }

        public Transform GetTransformOfLocationsTab()
        {
            return m_locationsTabButton.transform;
        }

        /// <summary>
        /// The listeners added here are removed in OnDisable, so disabling and re-enabling the
        /// object does not stack duplicate click handlers.
        /// </summary>
        void OnEnable()
        {
            if (m_lannodexTabButton)
            {
                m_lannodexTabButton.onClick.AddListener(HandleLannodexTabClick);
            }
            if (m_decorationsTabButton)
            {
                m_decorationsTabButton.onClick.AddListener(HandleDecorationsTabClick);
            }
            if (m_locationsTabButton)
            {
                m_locationsTabButton.onClick.AddListener(HandleLocationsTabClick);
            }
            if (m_missionTabButton)
            {
                m_missionTabButton.onClick.AddListener(HandleMissionTabClick);
            }
            if (m_closeButton)
            {
                m_closeButton.onClick.AddListener(HandleCloseButtonClick);
            }
            // The scrim behind the pane closes it in the same way as the close button.
            if (m_closeScrimButton)
            {
                m_closeScrimButton.onClick.AddListener(HandleCloseButtonClick);
            }
        }

        void OnDisable()
        {
            if (m_lannodexTabButton)
            {
                m_lannodexTabButton.onClick.RemoveListener(HandleLannodexTabClick);
            }
            if (m_decorationsTabButton)
            {
                m_decorationsTabButton.onClick.RemoveListener(HandleDecorationsTabClick);
            }
            if (m_locationsTabButton)
            {
                m_locationsTabButton.onClick.RemoveListener(HandleLocationsTabClick);
            }
            if (m_missionTabButton)
            {
                m_missionTabButton.onClick.RemoveListener(HandleMissionTabClick);
            }
            if (m_closeButton)
            {
                m_closeButton.onClick.RemoveListener(HandleCloseButtonClick);
            }
            if (m_closeScrimButton)
            {
                m_closeScrimButton.onClick.RemoveListener(HandleCloseButtonClick);
            }
        }

        void Start()
        {
            InitPanes();
        }

        void InitPanes()
        {
            // Badges light up when the save has more unlocked lannodex or decorations than it has
            // marked as seen. For example, 5 unlocked lannodex with 3 seen shows the lannodex badge.
            // Ids of any other NpcType are counted in neither total.
            List<string> unlockedMivilinData = LannodexSaveService.Instance.playerData.unlockedNPCs;
            int totalMivilinCount = 0;
            int totalDecorationsCount = 0;
            {
                for (int i = 0; i < unlockedMivilinData.Count; i++)
                {
                    // The same unlocked list in the save holds both mivilin and decoration ids, so
                    // each id is sorted by its type here.
                    NpcType type = m_collectionHudManager.MivilinDB.GetNpcType(unlockedMivilinData[i]);
                    if (type == NpcType.MIVILIN)
                    {
                        totalMivilinCount++;
                    }
                    else if (type == NpcType.DECORATION)
                    {
                        totalDecorationsCount++;
                    }
                }
            }

            if (LannodexSaveService.Instance.playerData.lannodexSeenInventory.Count < totalMivilinCount)
            {
                ShowLannodexBadge();
            }
            else
            {
                ShowLannodexBadge(false);
            }

            if (LannodexSaveService.Instance.playerData.decorationsSeenInventory.Count < totalDecorationsCount)
            {
                ShowDecorationsBadge();
            }
            else
            {
                ShowDecorationsBadge(false);
            }

            // An unlocked location missing from the seen list badges the locations tab; when that
            // location is winterLocation, the locations pane also shows its first-time screen.
            bool hasUnseenLocation = false;
            CollectionLocationData[] locations = CollectionLocationDatabase.Instance.GetAllLocations();
            for (int i = 0; i < locations.Length; i++)
            {
                if (CollectionLocationDatabase.IsUnlocked(locations[i], LannodexSaveService.Instance.playerData)
                    && !LannodexSaveService.Instance.playerData.locationsSeenInventory.Contains(locations[i].Id))
                {
                    hasUnseenLocation = true;
                    if (locations[i].Id == "winterLocation")
                    {
                        ShouldShowLocationFTUE = true;
                    }
                }
            }
            // This gets false when every unlocked location is in the seen list, so the badge is
            // also turned off explicitly.
            ShowLocationsBadge(hasUnseenLocation);
        }

        /// <summary>
        /// Sets only the animator flag and the open state, and stops a pending WaitForPaneClose so
        /// it can't hide the content shown next. The tab content is shown separately by
        /// SwitchOrOpenPane.
        /// </summary>
        private void OpenPane()
        {
            if (m_waitForPaneCloseRoutine != null)
            {
                StopCoroutine(m_waitForPaneCloseRoutine);
            }
            m_paneAnimator.SetBool(PANESLIDINGKEY, true);
            m_isPaneOpen = true;
        }

        private void ClosePane()
        {
            m_paneAnimator.SetBool(PANESLIDINGKEY, false);
            m_isPaneOpen = false;
            // Nothing is hidden here. WaitForPaneClose hides the content after the pane reaches
            // its idle-out state.
            m_waitForPaneCloseRoutine = StartCoroutine(WaitForPaneClose());
        }

        private IEnumerator WaitForPaneClose()
        {
            yield return new WaitForEndOfFrame();

            var isInIdleState = false;
            var time = Time.time;
            while (!isInIdleState)
            {
                var currentBaseState = m_paneAnimator.GetCurrentAnimatorStateInfo(0);
                if (currentBaseState.fullPathHash == idleOutState)
                {
                    isInIdleState = true;
                }

                // If the idle-out state is not reached within 3 seconds, the content is hidden and
                // m_lastOpenedTab reset anyway.
                if ((Time.time - time) > 3f)
                {
                    HideLastOpenedTab();
                    m_lastOpenedTab = Tabs.NONE;
                    yield break;
                }

                yield return null;
            }
            // Both exits do the same cleanup. After it, clicking any tab counts as a fresh open
            // rather than a toggle.
            HideLastOpenedTab();
            m_lastOpenedTab = Tabs.NONE;
        }

        /// <summary>
        /// Clicking the tab that is already open closes the pane, which works as a toggle. Any
        /// other tab, or the last one while the pane is closing, opens the pane if needed and
        /// replaces the visible content.
        /// </summary>
        void SwitchOrOpenPane(Tabs tab)
        {
            if (m_lastOpenedTab == tab && m_isPaneOpen)
            {
                ClosePane();
                return;
            }

            if (!m_isPaneOpen)
            {
                OpenPane();
            }

            // The previous content is hidden before the new content is shown, which also clears
            // the previous tab's badge where it has one. Reopening the same tab while the pane is
            // closing rebuilds that tab's view model.
            HideLastOpenedTab();
            switch (tab)
            {
                case Tabs.MISSION:
                    m_lastOpenedTab = tab;
                    ShowMissionPane();
                    break;
                case Tabs.LANNODEX:
                    m_lastOpenedTab = tab;
                    ShowLannodexPane();
                    break;
                case Tabs.DECORATION:
                    m_lastOpenedTab = tab;
                    ShowDecorationsPane();
                    break;
                case Tabs.LOCATION:
                    m_lastOpenedTab = tab;
                    ShowLocationsPane();
                    break;
            }
        }

        void HideLastOpenedTab()
        {
            if (m_lastOpenedTab == Tabs.LANNODEX)
            {
                HideLannodexPane();
            }
            else if (m_lastOpenedTab == Tabs.DECORATION)
            {
                HideDecorationsPane();
            }
            else if (m_lastOpenedTab == Tabs.LOCATION)
            {
                HideLocationsPane();
            }
            else if (m_lastOpenedTab == Tabs.MISSION)
            {
                HideMissionPane();
            }
        }

        void ShowLannodexPane()
        {
            if (m_lannodexPaneView)
            {
                m_lannodexPaneView.gameObject.SetActive(true);
                // The badge state is read while the badge is still lit, so the view model learns
                // what InitPanes found: more unlocked lannodex than seen ones.
                var viewModel = new LannodexPaneViewModel(
                    m_collectionHudManager.MivilinDB,
                    m_collectionNpcGraphicDb,
                    m_lannodexTabBadge.activeSelf,
                    LannodexPaneViewOnNpcPlaceEvent
                );
                m_lannodexPaneView.ViewModel = viewModel;
            }
        }

        void HideLannodexPane()
        {
            if (m_lannodexPaneView)
            {
                m_lannodexPaneView.HidePane();
                m_lannodexPaneView.gameObject.SetActive(false);
            }
            // Leaving the pane turns its badge off. Only InitPanes or a call to ShowLannodexBadge
            // lights it again.
            if (m_lannodexTabBadge)
            {
                m_lannodexTabBadge.SetActive(false);
            }
        }

        void ShowDecorationsPane()
        {
            if (m_decorationsPaneView)
            {
                m_decorationsPaneView.gameObject.SetActive(true);
                // Decorations use the same place callback as the lannodex pane, so both go through
                // the placemat capacity check.
                var viewModel = new DecorationsPaneViewModel(
                    m_collectionHudManager.MivilinDB,
                    m_collectionNpcGraphicDb,
                    m_decorationsTabBadge.activeSelf,
                    LannodexPaneViewOnNpcPlaceEvent
                );
                m_decorationsPaneView.ViewModel = viewModel;
            }
        }

        void HideDecorationsPane()
        {
            if (m_decorationsPaneView)
            {
                m_decorationsPaneView.HidePane();
                m_decorationsPaneView.gameObject.SetActive(false);
            }
            if (m_decorationsTabBadge)
            {
                m_decorationsTabBadge.SetActive(false);
            }
        }

        void ShowLocationsPane()
        {
            if (m_locationsPaneView)
            {
                // The first PlayMaker FSM named FSM is picked. If none exists, the field stays
                // null, the search repeats on the next open, and the view model receives null.
                if (m_collectionFsm == null)
                {
                    // Lazy init, so this is slightly inefficient the first time
                    var fullFsmList = PlayMakerFSM.FsmList;
                    for (int i = 0; i < fullFsmList.Count; i++)
                    {
                        if (fullFsmList[i].FsmName == "FSM")
                        {
                            m_collectionFsm = fullFsmList[i];
                            break;
                        }
                    }
                }

                m_locationsPaneView.gameObject.SetActive(true);
                var viewModel = new LocationsPaneViewModel(
                    m_collectionFsm,
                    ShouldShowLocationFTUE,
                    LocationsPaneViewModelOnLocationClickedEvent
                );
                m_locationsPaneView.ViewModel = viewModel;
                // Cleared after the view model takes it, so later opens do not request the
                // first-time screen again.
                ShouldShowLocationFTUE = false;
            }
        }

        private void LocationsPaneViewModelOnLocationClickedEvent()
        {
            // Clicking a location ends any placemat repositioning and closes the pane.
            m_collectionHudManager.PlacematPresenterRef.StopRepositioning();
            ClosePane();
        }

        void HideLocationsPane()
        {
            if (m_locationsPaneView)
            {
                m_locationsPaneView.HidePane();
                m_locationsPaneView.gameObject.SetActive(false);
            }
            if (m_locationsTabBadge)
            {
                m_locationsTabBadge.SetActive(false);
            }
        }

        void ShowMissionPane()
        {
            if (m_missionPaneView)
            {
                // When no level is left to play, the mission info is null instead of being
                // fetched. With a highestLevelCompletedIndex of 9 and a MaxLevelNumber of 10, 9 +
                // 1 >= 10 gives null, while levelToBePlayed becomes 11.
                var currentMissionInfo = LannodexSaveService.Instance.playerData.highestLevelCompletedIndex + 1 >=
                                         MaxPlayableLevel.MaxLevelNumber
                    ? null
                    : m_collectionHudManager.MissionServiceRef.GetCurrentMissionInfo();

                var levelToBePlayed = LannodexSaveService.Instance.playerData.highestLevelCompletedIndex + 2;
                
                var viewModel = new MissionPaneViewModel(
                    m_collectionHudManager.IconDB,
                    m_collectionHudManager.MivilinDB,
                    currentMissionInfo,
                    levelToBePlayed,
                    MissionPaneViewModelOnMissionPlayButtonClick,
                    MissionPaneViewModelOnHeftysPlayButtonClick
                );
                m_missionPaneView.gameObject.SetActive(true);
                m_missionPaneView.ViewModel = viewModel;
            }
        }

        private void MissionPaneViewModelOnHeftysPlayButtonClick()
        {
            if (m_collectionHudManager)
            {
                m_collectionHudManager.challengeModeHud.OpenHeftysChallengeLeaderboard(null);
            }
        }

        private void MissionPaneViewModelOnMissionPlayButtonClick()
        {
            if (m_collectionHudManager)
            {
                m_collectionHudManager.HandleGameplayRequested();
            }
        }

        void HideMissionPane()
        {
            if (m_missionPaneView)
            {
                m_missionPaneView.HidePane();
                m_missionPaneView.gameObject.SetActive(false);
            }
        }

        private void LannodexPaneViewOnNpcPlaceEvent(InventoryMivilinItem npcItem)
        {
            // If the current location already holds 15 or more NPCs, a no-space tooltip opens at
            // the item's position and the pane stays open. Otherwise the pane closes and the
            // flight to the placemat starts.
            if (m_collectionHudManager.PlacematPresenterRef.GetNpcCountFromCurrentLocation() >= 15)
            {
                var toolTipPopup = ToolTipService.instance.GetToolTip<ToolTipText>("MaxMivilinText");
                toolTipPopup.toolTipText.id = "ToolTip_No_Space";
                ToolTipService.instance.OpenAt(toolTipPopup, npcItem.transform.position);
            }
            else
            {
                ClosePane();
                StartCoroutine(TweenAnimToPlacemat(npcItem.NpcId));
            }
        }

        /// <summary>
        /// Seconds the placing animation takes to travel from the world origin to the placemat
        /// marker.
        /// </summary>
        const float TWEENTIME = 1.25f;
        private IEnumerator TweenAnimToPlacemat(string npcId)
        {
            var npcAnimationData = m_collectionHudManager.MivilinDB.GetAnimData(npcId);

            // All early exits come before any transform is reparented or dragging is disabled, so
            // there is nothing to restore.
            if (!npcAnimationData.HasValue)
            {
                LogIt.Error(this, "null npcAnimationData");
                yield break;
            }

            var animLoader = new CollectionNpcAnimationLoader(this);
            var animRequest = animLoader.GetAnimInstanceAsync(npcId, npcAnimationData.Value, null);
            if (animRequest == null)
            {
                LogIt.Error("MivilinUnlockPopup", "null animRequest");
                yield break;
            }

            yield return animRequest;

            CollectNpcAnimController mivilinAnim = animRequest.anim;
            if (mivilinAnim == null)
            {
                LogIt.Error(this, "error getting anim instance");
                yield break;
            }

            // The instance starts at quarter scale at the world origin, which is the start point
            // of the flight below.
            mivilinAnim.transform.localScale = Vector3.one * 0.25f;
            mivilinAnim.transform.position = Vector3.zero;

            mivilinAnim.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);

            // Moves the instance and its children onto this controller's layer.
            mivilinAnim.gameObject.SetLayerForChildren(gameObject.layer, false);

            // The marker is parented to the placemat presenter for the flight and put back under
            // originalParent at the end. Scroll dragging is disabled for the same span and allowed
            // again at the end.
            var originalParent = m_collectionHudManager.MivilinPlacematPositionTransform.parent;
            m_collectionHudManager.MivilinPlacematPositionTransform.SetParent(m_collectionHudManager.PlacematPresenterRef.transform);
            m_collectionHudManager.PlacematPresenterRef.DisableScrollRectDragging();

            float elapsedTime = 0;
            float totalTime = TWEENTIME;
            Vector3 startPosition = mivilinAnim.transform.position;
            Vector3 animOffset = Vector3.zero;
            Vector3 endPosition = m_collectionHudManager.MivilinPlacematPositionTransform.position;
            // Only x and y travel; z stays at its start value.
            endPosition.z = startPosition.z;

            // startScale is read right after the 0.25 assignment, so per axis targetScale is
            // 0.1425 and maxScale is 0.3925.
            Vector3 startScale = mivilinAnim.transform.localScale;
            Vector3 targetScale = 0.57f*startScale;
            Vector3 maxScale = startScale + targetScale;

            while (elapsedTime < totalTime)
            {
                // Scale grows from startScale to maxScale with an ease-out over the first third,
                // about 0.42 s of the 1.25 s. It then shrinks with an ease-in toward targetScale
                // over the remaining two thirds, about 0.83 s, while position moves linearly the
                // whole time.
                if (elapsedTime < (0.33333334f * totalTime))
                {
                    float early = 0.33333334f * totalTime;
                    float n = Interpolate.EaseOutQuad(0f, 1, elapsedTime, early);
                    mivilinAnim.transform.localScale = Vector3.Lerp(startScale, maxScale, n);
                }
                else
                {
                    float late = 0.6666667f * totalTime;
                    // elapsed is measured from the start of the second phase, so the ease-in
                    // starts at 0 instead of carrying on from the first phase's clock.
                    float elapsed = elapsedTime - (0.33333334f * totalTime);
                    float n = Interpolate.EaseInQuad(0f, 1, elapsed, late);
                    mivilinAnim.transform.localScale = Vector3.Lerp(maxScale, targetScale, n);
                }

                float t = Interpolate.Linear(0f, 1, elapsedTime, totalTime);
                var updatedPosition = Vector3.Lerp(startPosition, endPosition, t) + animOffset;
                mivilinAnim.transform.position = updatedPosition;

                // elapsedTime grows by frame time, so the last frame can overshoot. The exact end
                // position is set after the loop.
                elapsedTime += Time.deltaTime;
                yield return null;
            }

            mivilinAnim.transform.position = endPosition + animOffset;
            mivilinAnim.SetSortingLayer("Default");

            yield return null;
            yield return null;

            // The flight instance is only a visual and is destroyed. The placed NPC is added below
            // at the marker's local position.
            mivilinAnim.transform.SetParent(m_collectionHudManager.PlacematPresenterRef.transform, true);
            Destroy(mivilinAnim.gameObject);
            mivilinAnim = null;

            // The location is stored in the presenter's data before the model receives the new
            // entry.
            m_collectionHudManager.PlacematPresenterRef.SetNpcLocationInData(npcId,
                m_collectionHudManager.PlacematPresenterRef.CurrentLocationId,
                m_collectionHudManager.MivilinPlacematPositionTransform.localPosition);

            AddNpcToPlacemat(npcId, false, m_collectionHudManager.MivilinPlacematPositionTransform.localPosition);
            m_collectionHudManager.MivilinPlacematPositionTransform.SetParent(originalParent);
            m_collectionHudManager.PlacematPresenterRef.AllowScrollRectDragging();
        }

        /// <summary>
        /// Builds an array one slot longer than the current npcs. With 3 saved entries, it copies
        /// them into a new array of 4 and writes the new NPC into the last slot. The only call in
        /// this class passes false for toInventory.
        /// </summary>
        private void AddNpcToPlacemat(string npcId, bool toInventory, Vector2 positionNpc)
        {
            var savedModel = m_collectionHudManager.PlacematPresenterRef.Model;
            NpcPlacematData[] newNpcData = null;

            if (savedModel.npcs == null)
            {
                newNpcData = new NpcPlacematData[1];
            }
            else
            {
                newNpcData = new NpcPlacematData[savedModel.npcs.Length + 1];
                savedModel.npcs.CopyTo(newNpcData, 0);
            }
            MivilinData mivilinData;
            // If the lookup fails, mivilinData stays at its default and supressCoins reads false.
            m_collectionHudManager.MivilinDB.TryGetData(npcId, out mivilinData);
            // If the id is already on the placemat, the model's array stays as it was and the
            // larger array is dropped. The model is still reassigned and repositioned below.
            if (!ModelContainsId(npcId, savedModel))
            {
                string locationIdForNpc = LannodexSaveService.Instance.playerData.CurrentCollectionLocationId;
                if (toInventory)
                {
                    locationIdForNpc = CollectionScreenLocations.INVENTORY.ToString();
                }

                // The second argument is the inverse of supressCoins, so an NPC whose data
                // suppresses coins gets false.
                newNpcData[newNpcData.Length - 1] = new NpcPlacematData(npcId,
                    !mivilinData.supressCoins,
                    positionNpc,
                    locationIdForNpc);

                savedModel.npcs = newNpcData;
            }

            m_collectionHudManager.PlacematPresenterRef.Model = savedModel;
            m_collectionHudManager.PlacematPresenterRef.RepositionAfterPlacing(npcId);
        }

        /// <summary>
        /// Linear search by npcId. A null npcs array means nothing has been placed yet.
        /// </summary>
        bool ModelContainsId(string idToCheck, PlacematModel savedModel)
        {
            if (savedModel.npcs == null)
            {
                return false;
            }
            
            for (int i = 0; i < savedModel.npcs.Length; i++)
            {
                var savedNpcInfo = savedModel.npcs[i];
                if (savedNpcInfo.npcId == idToCheck)
                {
                    return true;
                }
            }
            return false;
        }

        public void HandleLannodexTabClick()
        {
            SwitchOrOpenPane(Tabs.LANNODEX);
        }

        public void HandleDecorationsTabClick()
        {
            SwitchOrOpenPane(Tabs.DECORATION);
        }

        public void HandleLocationsTabClick()
        {
            SwitchOrOpenPane(Tabs.LOCATION);
        }

        public void HandleMissionTabClick()
        {
            SwitchOrOpenPane(Tabs.MISSION);
        }

        /// <summary>
        /// Each badge helper skips a missing badge object. Calling it with no argument lights the
        /// badge.
        /// </summary>
        public void ShowLannodexBadge(bool show = true)
        {
            if (m_lannodexTabBadge)
            {
                m_lannodexTabBadge.SetActive(show);
            }
        }

        public void ShowDecorationsBadge(bool show = true)
        {
            if (m_decorationsTabBadge)
            {
                m_decorationsTabBadge.SetActive(show);
            }
        }

        public void ShowLocationsBadge(bool show = true)
        {
            if (m_locationsTabBadge)
            {
                m_locationsTabBadge.SetActive(show);
            }
        }


        private void HandleCloseButtonClick()
        {
            ClosePane();
        }
    }
}
