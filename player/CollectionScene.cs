/*
 * Builds the collection scene's object tree in code. It loads three databases from Resources and
 * passes the same instances to the HUD manager, panes, starter and popups. The background view
 * comes first, then a controller object holding the view model and a state machine whose two
 * events call that view model. After that come the shared services, the placemat, the HUD and its
 * panes, a location tutorial button, the starter, the extra HUD pieces and the popups. The panes'
 * item slots are counted from the graphic database, so each grid gets one slot per matching
 * character.
 */
using QuameVio;
using QuameVio.Frameworks.Localization;
using QuameVio.Lannodex;
using QuameVio.Lannodex.Collection;
using QuameVio.Popups;
using QuameVio.ToolTips;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// Each Resources.Load below runs once per build, and that one instance is handed to every
        /// component that takes the database, so the HUD, panes, starter and popups all read the
        /// same asset.
        /// </summary>
        static void BuildCollection()
        {
            var graphicDb = Resources.Load<CollectionNpcGraphicDatabase>("CollectionAnims/CollectionNpcGraphicDatabase");
            var mivilinDb = Resources.Load<MivilinDatabase>("MivilinDatabase");
            var iconDb = Resources.Load<IconDatabase>("IconDatabase");

            // The background first, so its view is bound before the FSM's start asks for a background.
            var collectionView = Add<CollectionView>("CollectionView", null);
            // Both images are children of the view's own object and are handed to it under their
            // field names straight after, before the controller and its state machine exist.
            var background = Add<RawImage>("BackgroundRawImage", collectionView.transform);
            var blackout = Add<Image>("BlackoutImage", collectionView.transform);
            Set(collectionView, "m_backgroundRawImage", background);
            Set(collectionView, "m_blackoutImage", blackout);

            // The controller object carries three components side by side: the controller, the
            // view model the view points back to, and the state machine that drives the view
            // model.
            var controller = Go("CollectionController", null);
            controller.AddComponent<CollectionController>();
            var collectionViewModel = controller.AddComponent<CollectionViewModel>();
            Set(collectionView, "m_viewModel", collectionViewModel);
            var fsm = controller.AddComponent<PlayMakerFSM>();
            fsm.FsmName = "FSM";
            // START shows the current background through the view model, which needs the view's
            // background image from the steps above. LocationBackgroundChange swaps the background
            // later.
            fsm.Events["START"] = collectionViewModel.ShowCurrentBackground;
            fsm.Events["LocationBackgroundChange"] = collectionViewModel.ChangeBackground;

            // BuildGameplay calls this too, so each scene gets its own audio, link and tooltip
            // objects.
            BuildServices();

            var placemat = Go("Placemat", null);
            var presenter = placemat.AddComponent<PlacematPresenter>();
            Set(presenter, "m_scrollRect", placemat.AddComponent<ScrollRect>());
            // Only the local position of this standalone transform is set. The HUD manager
            // receives it through MivilinPlacematPositionTransform and reads it from there.
            var marker = Go("MivilinPlacematPositionTransform", null).transform;
            marker.localPosition = new Vector3(120f, -40f, 0f);

            var hud = Go("CollectionHud", null).transform;
            var hudManager = Add<CollectionHudManager>("CollectionHudManager", hud);
            hudManager.MivilinDB = mivilinDb;
            hudManager.IconDB = iconDb;
            hudManager.PlacematPresenterRef = presenter;
            hudManager.MivilinPlacematPositionTransform = marker;
            Set(hudManager, "m_graphicDatabase", graphicDb);
            // challengeModeHud is a public field assigned directly, while the other references go
            // in by field name through Set.
            hudManager.challengeModeHud = Add<ChallengeModeHud>("ChallengeModeHud", hud);

            // The HUD manager and both databases go in so the panes controller can hold the
            // manager and the slot arrays can be sized from the databases.
            BuildPanes(hud, hudManager, graphicDb, mivilinDb);

            var ftueButton = Button("LocationFTUEButton", hud);
            var locationFtue = ftueButton.gameObject.AddComponent<LocationFTUEButton>();
            // The location ID is a fixed string, so this button always targets the same location
            // entry.
            Set(locationFtue, "m_locationID", "winterLocation");
            // The click handler is added as a persistent listener on the button's onClick.
            ftueButton.onClick.AddPersistentListener(locationFtue.OnClick);

            // The starter has no parent and receives the same three database instances as the HUD
            // manager and the popups.
            var starter = Add<CollectionStarter>("CollectionStarter", null);
            Set(starter, "m_mivilinDatabase", mivilinDb);
            Set(starter, "m_graphicDatabase", graphicDb);
            Set(starter, "m_iconDatabase", iconDb);

            // These HUD pieces go under the same HUD transform after the panes and the tutorial
            // button. Popups are built last.
            BuildCollectionHuds(hud);
            BuildPopups(mivilinDb, iconDb);
        }

        /// <summary>
        /// What both scenes hold: sound, deeplinks, tooltips.
        /// </summary>
        static void BuildServices()
        {
            // The sound source is an AudioSource on the same object as the AudioManager, stored
            // under m_sfxSource.
            var audio = Go("AudioManager", null);
            Set(audio.AddComponent<AudioManager>(), "m_sfxSource", audio.AddComponent<AudioSource>());

            var deeplinks = Go("Deeplinks", null);
            var purchasing = deeplinks.AddComponent<Sony.DeeplinkPurchasing>();
            // The link component receives the purchasing component from its own object as
            // purchaseService, so purchases started by a link go through that sibling.
            Set(deeplinks.AddComponent<Sony.Deeplinks>(), "purchaseService", purchasing);

            var toolTips = Go("ToolTips", null);
            toolTips.AddComponent<ToolTipService>();
            // The tooltip text object is created with the false flag, the same flag Popup<T> uses
            // for popups described as inactive until opened.
            var maxText = Add<ToolTipText>("MaxMivilinText", toolTips.transform, false);
            // The localized label under the tooltip text gets an empty key, so its text is left to
            // be filled in at run time.
            maxText.toolTipText = Localized("ToolTipText", maxText.transform, string.Empty);
        }

        /// <summary>
        /// Wires the panes controller to its animator, close buttons, four tab buttons, three tab
        /// badges and four pane views. The item slots in the Lannodex and decorations panes are
        /// sized by counting the graphic database against the character database.
        /// </summary>
        static void BuildPanes(Transform hud, CollectionHudManager hudManager, CollectionNpcGraphicDatabase graphicDb, MivilinDatabase mivilinDb)
        {
            var panes = Go("CollectionPanes", hud);
            var controller = panes.AddComponent<CollectionPanesController>();
            Set(controller, "m_collectionHudManager", hudManager);
            Set(controller, "m_collectionNpcGraphicDb", graphicDb);
            Set(controller, "m_paneAnimator", Add<Animator>("PaneAnimator", panes.transform));
            Set(controller, "m_closeButton", Button("CloseButton", panes.transform));
            Set(controller, "m_closeScrimButton", Button("CloseScrimButton", panes.transform));

            Set(controller, "m_lannodexTabButton", Button("LannodexTabButton", panes.transform));
            Set(controller, "m_lannodexTabBadge", Go("LannodexTabBadge", panes.transform));
            Set(controller, "m_decorationsTabButton", Button("DecorationsTabButton", panes.transform));
            Set(controller, "m_decorationsTabBadge", Go("DecorationsTabBadge", panes.transform));
            Set(controller, "m_locationsTabButton", Button("LocationsTabButton", panes.transform));
            // Unlike the Lannodex and decorations badges, the locations badge is created with the
            // false flag.
            Set(controller, "m_locationsTabBadge", Go("LocationsTabBadge", panes.transform, false));
            Set(controller, "m_missionTabButton", Button("MissionTabButton", panes.transform));

            // Each graphic entry goes into exactly one of three counts. The decoration check runs
            // first, so a decoration with a MISSION unlock type still counts as a decoration. For
            // four entries (a decoration, a MISSION-unlocked character, any other unlock type, and
            // an ID missing from the database), the counts come out as decorations 1, missions 1,
            // events 1, and the fourth entry gets no slot.
            int missionCount = 0, eventCount = 0, decorationCount = 0;
            foreach (var graphic in graphicDb.npcGraphicData)
            {
                MivilinData data;
                // An entry whose npcId has no MivilinData is skipped, so it adds to no count and
                // gets no slot in any grid.
                if (!mivilinDb.TryGetData(graphic.npcId, out data))
                {
                    continue;
                }
                if (data.npcType == NpcType.DECORATION)
                {
                    decorationCount++;
                }
                else if (data.mivilinUnlockType == MivilinUnlockType.MISSION)
                {
                    missionCount++;
                }
                else
                {
                    // Every non-decoration whose unlock type is not MISSION lands here and gets a
                    // slot in the event grid.
                    eventCount++;
                }
            }

            var lannodex = Add<LannodexPaneView>("LannodexPaneView", panes.transform);
            Set(lannodex, "m_actualLannodexPaneCG", Add<CanvasGroup>("ActualLannodexPaneCG", lannodex.transform));
            var lannodexScroll = Add<ScrollRect>("ScrollRect", lannodex.transform);
            Set(lannodex, "scrollRect", lannodexScroll);
            // The scroll content is set before the two grids are created, because both grids are
            // parented to lannodexScroll.content.
            lannodexScroll.content = Go("Content", lannodexScroll.transform).transform as RectTransform;
            var missionGrid = Go("MissionGridParent", lannodexScroll.content).transform as RectTransform;
            var eventGrid = Go("EventLannodexGridParent", lannodexScroll.content).transform as RectTransform;
            Set(lannodex, "m_missionGridParent", missionGrid);
            Set(lannodex, "m_eventLannodexGridParent", eventGrid);
            // A ContentSizeFitter sits on the scroll content that holds both grids.
            Set(lannodex, "m_contentSizeFitter", lannodexScroll.content.gameObject.AddComponent<ContentSizeFitter>());
            Set(lannodex, "m_infoButton", Button("InfoButton", lannodex.transform));
            // The slot arrays come from the counts above, so the number of mission and event slots
            // follows the databases, not a fixed size.
            lannodex.missionMivilinItems = Slots("MissionMivilinItem", missionGrid, missionCount);
            lannodex.eventMivilinItems = Slots("EventMivilinItem", eventGrid, eventCount);

            var decorations = Add<DecorationsPaneView>("DecorationsPaneView", panes.transform);
            Set(decorations, "m_decorationsPaneCG", Add<CanvasGroup>("DecorationsPaneCG", decorations.transform));
            var decorationsScroll = Add<ScrollRect>("ScrollRect", decorations.transform);
            Set(decorations, "scrollRect", decorationsScroll);
            decorationsScroll.content = Go("Content", decorationsScroll.transform).transform as RectTransform;
            var decorationGrid = Go("GridParent", decorationsScroll.content).transform as RectTransform;
            Set(decorations, "m_gridParent", decorationGrid);
            Set(decorations, "m_contentSizeFitter", decorationsScroll.content.gameObject.AddComponent<ContentSizeFitter>());
            Set(decorations, "m_infoButton", Button("InfoButton", decorations.transform));
            // The decorations pane has a single grid under its scroll content, sized by
            // decorationCount.
            decorations.decorationItems = Slots("DecorationItem", decorationGrid, decorationCount);

            var locations = Add<LocationsPaneView>("LocationsPaneView", panes.transform);
            Set(locations, "m_actualLocationsPaneCanvasGroup", Add<CanvasGroup>("ActualLocationsPaneCanvasGroup", locations.transform));
            // The locations pane has no scroll rect. Its grid layout is the list parent, and the
            // size fitter sits on the grid's own object.
            var grid = Add<GridLayoutGroup>("ListItemParent", locations.transform);
            Set(locations, "m_listItemParent", grid);
            Set(locations, "m_contentSizeFitter", grid.gameObject.AddComponent<ContentSizeFitter>());
            Set(locations, "m_badgeObject", Go("BadgeObject", locations.transform));
            // The tutorial screen is created with the false flag, and its button is a child of
            // that screen.
            var ftueScreen = Go("FtueScreenLocation", locations.transform, false);
            Set(locations, "m_ftueScreenLocation", ftueScreen);
            Set(locations, "m_ftueButton", Button("FtueButton", ftueScreen.transform));
            // The tile builder below is passed as a method group to EngineHost.Prefab, and the
            // result is stored as the location item prefab.
            Set(locations, "m_LocationItemViewPrefab", EngineHost.Prefab(LocationItemPrefab));

            var mission = Add<MissionPaneView>("MissionPaneView", panes.transform);
            // The controller receives all four pane views only after the mission pane exists. The
            // mission pane's own fields are filled in after that.
            Set(controller, "m_lannodexPaneView", lannodex);
            Set(controller, "m_decorationsPaneView", decorations);
            Set(controller, "m_locationsPaneView", locations);
            Set(controller, "m_missionPaneView", mission);
            Set(mission, "m_missionPaneCG", Add<CanvasGroup>("MissionPaneCG", mission.transform));
            var missionObject = Go("MissionObject", mission.transform);
            Set(mission, "m_missionObject", missionObject);
            Set(mission, "m_objectiveImage", Add<Image>("ObjectiveImage", missionObject.transform));
            Set(mission, "m_missionMessageText", Label("MissionMessageText", missionObject.transform));
            var missionPlay = Button("MissionPlayButton", missionObject.transform);
            Set(mission, "m_missionPlayButton", missionPlay);
            Set(mission, "m_playButtonText", Label("PlayButtonText", missionPlay.transform));
            var challengeObject = Go("HeftysChallengeObject", mission.transform);
            Set(mission, "m_heftysChallengeObject", challengeObject);
            Set(mission, "m_heftysPlayButton", Button("HeftysPlayButton", challengeObject.transform));
            // The challenge timer label is parented to the mission pane, not to
            // HeftysChallengeObject like the challenge play button.
            Set(mission, "m_heftysChallengeTimer", Label("HeftysChallengeTimer", mission.transform));
            Set(mission, "m_missionComingSoonObject", Go("MissionComingSoonObject", mission.transform));
        }

        /// <summary>
        /// Builds count identical item objects under the grid, all with the same name, and returns
        /// them in creation order. A count of zero gives an empty array and adds nothing to the
        /// grid.
        /// </summary>
        static InventoryMivilinItem[] Slots(string name, Transform grid, int count)
        {
            var slots = new InventoryMivilinItem[count];
            for (int i = 0; i < count; i++)
            {
                var slot = Add<InventoryMivilinItem>(name, grid);
                Set(slot, "m_nameText", Label("NameText", slot.transform));
                Set(slot, "m_graphicParent", Go("GraphicParent", slot.transform).transform);
                // The locked, unlocked and stored-mark objects are all created with the false
                // flag, while the name label, graphic parent and place button are not.
                Set(slot, "m_lockedObject", Go("LockedObject", slot.transform, false));
                Set(slot, "m_unlockedObject", Go("UnlockedObject", slot.transform, false));
                Set(slot, "m_storedMark", Go("StoredMark", slot.transform, false));
                Set(slot, "m_animator", slot.gameObject.AddComponent<Animator>());
                // Each slot gets its own new AudioClip with only a name set.
                Set(slot, "m_unlockSfx", new AudioClip { name = "MivilinUnlock" });
                Set(slot, "m_placeButton", Button("PlaceButton", slot.transform));
                slots[i] = slot;
            }
            return slots;
        }

        /// <summary>
        /// Builds the location tile that the locations pane uses as its prefab. It has no parent
        /// and holds an animator, two images, a button, a localized name with an empty key, a
        /// badge, an unlock clip and a label.
        /// </summary>
        static LocationItemView LocationItemPrefab()
        {
            var tile = Add<LocationItemView>("LocationItemView", null);
            Set(tile, "m_artAnimator", tile.gameObject.AddComponent<Animator>());
            // The image array is ordered thumbnail first, frame second.
            Set(tile, "m_thumbnailImages", new[] { Add<Image>("ThumbnailImage", tile.transform), Add<Image>("ThumbnailFrameImage", tile.transform) });
            Set(tile, "m_button", Button("Button", tile.transform));
            Set(tile, "m_prettyNameLocalizer", Localized("PrettyNameLocalizer", tile.transform, string.Empty));
            Set(tile, "m_badgeIcon", Go("BadgeIcon", tile.transform));
            Set(tile, "m_unlockSfxClip", new AudioClip { name = "LocationUnlock" });
            Set(tile, "m_unlocksAtText", Label("UnlocksAtText", tile.transform));
            return tile;
        }
    }
}
