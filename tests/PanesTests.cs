/*
 * Tests the collection panes: tab switching, badges, the character and decoration slot lists,
 * placing onto the placemat, the capacity tip, info popups and the asynchronous graphic and
 * animation loaders. Each test seeds the save through Game.Start and drives the game by clicks and
 * waits. The small helpers build placemat entries, read slot names and lock state, count flying
 * clones, and pump frames until a loader request answers.
 */
using System.Linq;
using Player;
using QuameVio.Lannodex;
using QuameVio.ToolTips;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Lannodex.Tests
{
    public class PanesTests
    {
        static NpcPlacematData At(string id, string location)
        {
            // The boolean is always true and the position always zero. Only id and location vary
            // between the tests that use this helper.
            return new NpcPlacematData(id, true, Vector2.zero, location);
        }

        static string[] Names(InventoryMivilinItem[] items)
        {
            return items.Select(i => i.transform.Find("NameText").GetComponent<Text>().text).ToArray();
        }

        static bool Locked(InventoryMivilinItem item)
        {
            // A slot counts as locked when its place button cannot be pressed.
            return !item.transform.Find("PlaceButton").GetComponent<Button>().interactable;
        }

        static int Flying(string id)
        {
            // Flying copies are scene roots named after the prefab clone, so counting them shows
            // how many flights are in progress.
            return EngineHost.Roots.Count(r => r.name == id + "(Clone)");
        }

        static void WaitFor(CustomYieldInstruction request)
        {
            // Pumps up to 60 frames and then fails, so a loader that never answers ends the test
            // instead of hanging it.
            for (int i = 0; i < 60 && request.keepWaiting; i++)
            {
                EngineHost.Frame();
            }
            Assert.False(request.keepWaiting, "no answer");
        }

        [Fact]
        public void TabsOpenSwitchAndCloseThePane()
        {
            Game.Start();
            var slide = Game.Get<Animator>("PaneAnimator");
            string[] panes = { "LannodexPaneView", "DecorationsPaneView", "LocationsPaneView", "MissionPaneView" };
            string[] tabs = { "LannodexTabButton", "DecorationsTabButton", "LocationsTabButton", "MissionTabButton" };
            // Each pane is closed a different way: toggling its own tab, the close button, the
            // scrim, or its tab again.
            string[] closers = { "LannodexTabButton", "CloseButton", "CloseScrimButton", "MissionTabButton" };
            // Opening decorations first makes the first loop pass switch from one pane to another
            // rather than open from closed.
            Game.Click("DecorationsTabButton");
            for (int i = 0; i < tabs.Length; i++)
            {
                Game.Click(tabs[i]);
                Game.Wait(0.5f);
                // Exactly one pane view exists at a time.
                Assert.Equal(new[] { panes[i] }, panes.Where(p => Game.Find(p) != null));
                Assert.True(slide.GetBool("SlideIn"));
                Game.Click(closers[i]);
                Assert.False(slide.GetBool("SlideIn"));
                Game.Wait(2.5f);
                // A closed pane lingers for its slide-out, still present at 2.5 seconds and gone
                // by 3.5.
                Assert.NotNull(Game.Find(panes[i]));
                Game.Wait(1);
                Assert.Null(Game.Find(panes[i]));
            }

            // A tab clicked while the pane closes, another or the same, opens it again and stays shown.
            Game.Click("LannodexTabButton");
            foreach (string tab in new[] { "LocationsTabButton", "LocationsTabButton" })
            {
                Game.Click("CloseButton");
                Game.Wait(1);
                Game.Click(tab);
                Game.Wait(3);
                Assert.True(slide.GetBool("SlideIn"));
                Assert.Equal(new[] { "LocationsPaneView" }, panes.Where(p => Game.Find(p) != null));
            }
        }

        [Theory]
        [InlineData(new[] { "Lily" }, new string[0], true, false)]
        [InlineData(new[] { "ProjectorDecor" }, new string[0], false, true)]
        [InlineData(new[] { "Lily", "ProjectorDecor" }, new[] { "Bloop" }, false, true)]
        [InlineData(new[] { "Lily", "Nobody" }, new[] { "Lily" }, false, false)]
        public void BadgesCountUnlockedOfEachTypeAgainstSeen(string[] unlocked, string[] seen, bool lannodex, bool decorations)
        {
            Game.Start(d => { d.unlockedNPCs.AddRange(unlocked); d.lannodexSeenInventory.AddRange(seen); });
            Assert.Equal(lannodex, Game.Find("LannodexTabBadge") != null);
            Assert.Equal(decorations, Game.Find("DecorationsTabBadge") != null);
        }

        [Fact]
        public void LannodexPaneFillsSlotsInGraphicOrderWithLocksAndStoredMark()
        {
            Game.Start(d =>
            {
                d.highestLevelCompletedIndex = 5;
                d.unlockedNPCs.Add("Lily");
                d.placematPositions.npcs = new[] { At("Lily", "INVENTORY"), At("Bloop", "springLocation") };
            });
            Game.Click("LannodexTabButton");
            Game.Wait(1);

            var view = Game.Get<LannodexPaneView>("LannodexPaneView");
            // Slots are filled in a fixed order: mission characters in one list, event characters
            // in another.
            Assert.Equal(new[] { "Bloop", "Pipsy", "Tumble", "Glimmer" }, Names(view.missionMivilinItems));
            Assert.Equal(new[] { "Lily", "Frostbite" }, Names(view.eventMivilinItems));
            // At index 5, Tumble and Glimmer are still locked. Frostbite is locked because only
            // Lily is in the unlock list.
            Assert.Equal(new[] { false, false, true, true, false, true }, view.missionMivilinItems.Concat(view.eventMivilinItems).Select(Locked));
            // Only Lily is marked stored, since her placemat entry sits in INVENTORY rather than
            // at a location.
            Assert.Equal(new[] { false, false, false, false, true, false }, view.missionMivilinItems.Concat(view.eventMivilinItems).Select(i => i.IsStored));
            Assert.NotNull(Game.Find("EventMivilinItem/GraphicParent/Lily(Clone)"));
            // Opening the pane records the available characters as seen, in slot order.
            Assert.Equal(new[] { "Bloop", "Pipsy", "Lily" }, Game.Save.lannodexSeenInventory);
        }

        [Fact]
        public void DecorationsPaneFillsSlotsByLevelAndUnlocks()
        {
            Game.Start(d => { d.highestLevelCompletedIndex = 1; d.unlockedNPCs.Add("ProjectorDecor"); });
            Game.Click("DecorationsTabButton");
            Game.Wait(1);

            var items = Game.Get<DecorationsPaneView>("DecorationsPaneView").decorationItems;
            Assert.Equal(new[] { "Flower Pot", "Projector", "Lantern" }, Names(items));
            // At index 1 the flower pot is available by level and the projector by its unlock, and
            // the lantern stays locked.
            Assert.Equal(new[] { false, false, true }, items.Select(Locked));
            Assert.Equal(new[] { "FlowerPotDecor", "ProjectorDecor" }, Game.Save.decorationsSeenInventory);
        }

        [Theory]
        [InlineData("LannodexTabButton", "Lily", "Bloop", false)]
        [InlineData("LannodexTabButton", "Lily", null, true)]
        [InlineData("DecorationsTabButton", "ProjectorDecor", null, true)]
        public void NewUnlockPlaysItsSequenceOnlyWhenBadged(string tab, string unlocked, string seen, bool badged)
        {
            Game.Start(d => { d.unlockedNPCs.Add(unlocked); if (seen != null) d.lannodexSeenInventory.Add(seen); });
            Game.Click(tab);
            Game.Wait(1);

            var items = Session.FindAll("GraphicParent").Select(g => g.transform.parent.GetComponent<InventoryMivilinItem>()).ToList();
            var item = items.Single(i => i.NpcId == unlocked);
            // The Unlock trigger and the MivilinUnlock sound follow the badge. IsNew is set in
            // every case.
            Assert.Equal(badged, item.GetComponent<Animator>().Triggers.Contains("Unlock"));
            Assert.True(item.GetComponent<Animator>().GetBool("IsNew"));
            Assert.Equal(badged, EngineHost.Log.Any(l => l.Contains("MivilinUnlock")));
            // No other slot receives any animator trigger.
            Assert.All(items.Where(i => i != item), i => Assert.Empty(i.GetComponent<Animator>().Triggers));
        }

        [Fact]
        public void PlacingFliesTheCharacterToTheMarkerAndSavesIt()
        {
            Game.Start(d => d.unlockedNPCs.Add("Lily"));
            Game.Click("LannodexTabButton");
            Game.Wait(1);
            Game.Click("EventMivilinItem/PlaceButton");

            // Pressing Place slides the pane out at once.
            Assert.False(Game.Get<Animator>("PaneAnimator").GetBool("SlideIn"));
            Game.Wait(0.5f);
            Assert.Equal(1, Flying("Lily"));
            var flying = EngineHost.Roots.Last(r => r.name == "Lily(Clone)").transform;
            // Half a second in, the clone is between its start and the marker at x 120, at a scale
            // between the slot and placemat sizes.
            Assert.InRange(flying.position.x, 1f, 119f);
            Assert.InRange(flying.localScale.x, 0.14f, 0.4f);
            Game.Wait(1.5f);
            Assert.Equal(0, Flying("Lily"));
            var placed = Assert.Single(Game.Save.placematPositions.npcs);
            // The flight ends by saving a single entry at the current location, spring, at the
            // marker position.
            Assert.Equal(("Lily", "springLocation", new Vector2(120f, -40f)), (placed.npcId, placed.location, placed.position));
            Assert.Equal("Lily", Game.Get<PlacematPresenter>("Placemat").RepositioningNpcId);
            // The placemat holds no child after the flight and is left in repositioning mode for
            // Lily.
            Assert.Equal(0, Game.Find("Placemat").transform.childCount);
            Game.Wait(1.5f);
            Assert.Null(Game.Find("LannodexPaneView"));
        }

        [Fact]
        public void PlacingAgainAfterRefreshesMovesOnceAndNeverDuplicates()
        {
            Game.Start(d => { d.unlockedNPCs.Add("ProjectorDecor"); d.placematPositions.npcs = new[] { At("ProjectorDecor", "INVENTORY") }; });
            foreach (string location in new[] { "springLocation", "winterLocation" })
            {
                Game.Save.CurrentCollectionLocationId = location;
                // Two open and close cycles per location check that refreshing the pane does not
                // queue extra placements.
                for (int refresh = 0; refresh < 2; refresh++)
                {
                    Game.Click("DecorationsTabButton");
                    Game.Wait(1);
                    Game.Click("CloseButton");
                    Game.Wait(3.5f);
                }
                Game.Click("DecorationsTabButton");
                Game.Wait(1);
                // The second decoration slot is the projector.
                Game.Click("DecorationItem/PlaceButton", 2);
                Game.Wait(0.5f);
                Assert.Equal(1, Flying("ProjectorDecor"));
                Game.Wait(3.5f);
                // Both rounds expect one saved entry, so placing at the new location moves the
                // projector rather than adding a copy.
                var placed = Assert.Single(Game.Save.placematPositions.npcs);
                Assert.Equal(location, placed.location);
            }
        }

        [Theory]
        [InlineData(15, 0, true)]
        [InlineData(14, 3, false)]
        public void FifteenAtTheLocationOpensTheNoSpaceTipInstead(int here, int elsewhere, bool full)
        {
            var npcs = Enumerable.Range(0, here).Select(i => At("Here" + i, "springLocation"))
                .Concat(Enumerable.Range(0, elsewhere).Select(i => At("There" + i, "winterLocation"))).ToArray();
            Game.Start(d => { d.highestLevelCompletedIndex = 3; d.placematPositions.npcs = npcs; });
            Game.Click("LannodexTabButton");
            Game.Wait(1);
            Game.Click("MissionMivilinItem/PlaceButton");

            var tip = Game.Find("MaxMivilinText");
            Assert.Equal(full, tip != null);
            Assert.Equal(full, Game.Get<Animator>("PaneAnimator").GetBool("SlideIn"));
            Game.Wait(2);
            Assert.Equal(full ? 0 : 1, Game.Save.placematPositions.npcs.Count(n => n.npcId == "Bloop"));
            if (full)
            {
                Assert.Equal("No room here! Move a friend away to make space.", tip.GetComponent<ToolTipText>().toolTipText.text.text);
                // The tip is positioned on the slot whose button was pressed.
                Assert.Equal(Game.Find("MissionMivilinItem").transform.position, tip.transform.position);
                Game.Wait(1.5f);
                // The tip is gone 3.5 seconds after the press.
                Assert.Null(Game.Find("MaxMivilinText"));
            }
        }

        [Fact]
        public void InfoButtonOpensTheStoreTipThenThePlaceTipFromBothPanes()
        {
            Game.Start();
            var popups = QuameVio.Popups.NewPopupService.Instance;
            foreach (string tab in new[] { "LannodexTabButton", "DecorationsTabButton" })
            {
                Game.Click(tab);
                Game.Wait(1);
                Game.Click("InfoButton");
                Game.Wait(0.5f);
                Assert.Equal("FtueStoreMivilinPopUp", popups.OpenPopups[0].name);
                Game.Click("FtueStoreMivilinPopUp/OkayButton");
                Game.Wait(0.5f);
                Assert.Equal("FtuePlaceMivilinPopUp", popups.OpenPopups[0].name);
                // Okay on the store tip replaces it with the place tip rather than stacking the
                // two.
                Assert.Null(Game.Find("FtueStoreMivilinPopUp"));
                Game.Click("FtuePlaceMivilinPopUp/OkayButton");
                Game.Wait(0.5f);
                Assert.DoesNotContain(popups.OpenPopups, p => p.name.StartsWith("Ftue"));
            }
        }

        [Fact]
        public void ASlotCountThatDiffersFromTheListFillsNothingAndLogs()
        {
            Game.Start(d => d.highestLevelCompletedIndex = 9);
            var panes = Game.Get<CollectionPanesController>("CollectionPanes");
            var lannodex = panes.GetComponentInChildren<LannodexPaneView>(true);
            var decorations = panes.GetComponentInChildren<DecorationsPaneView>(true);
            // Dropping one slot makes the array shorter than the character list, and the expected
            // result is that the whole list is left unfilled.
            lannodex.missionMivilinItems = lannodex.missionMivilinItems.Skip(1).ToArray();
            decorations.decorationItems = decorations.decorationItems.Skip(1).ToArray();

            Game.Click("LannodexTabButton");
            Game.Wait(1);
            Assert.All(lannodex.missionMivilinItems, i => Assert.Null(i.NpcId));
            // Event slots are filled independently of the shortened mission list.
            Assert.All(lannodex.eventMivilinItems, i => Assert.NotNull(i.NpcId));
            Game.Click("DecorationsTabButton");
            Game.Wait(1);
            Assert.All(decorations.decorationItems, i => Assert.Null(i.NpcId));
            // Each shortened list writes its own log line.
            Assert.Contains(EngineHost.Log, l => l.Contains("missing items in the mission lannodex tab"));
            Assert.Contains(EngineHost.Log, l => l.Contains("missing items in the decorations tab"));
        }

        [Fact]
        public void LoadersAnswerWithTheInstanceUnderTheParent()
        {
            Game.Start();
            var runner = Game.Get<CollectionPanesController>("CollectionPanes");
            var parent = Game.Find("Placemat").transform;

            var graphic = new CollectionNpcGraphicLoader(runner).GetGraphicInstanceAsync("Pipsy", parent);
            WaitFor(graphic);
            Assert.Equal(parent, graphic.graphic.transform.parent);
            // The graphic instance starts in its idle trigger.
            Assert.Equal(new[] { "idle" }, graphic.graphic.GetComponent<Animator>().Triggers);

            var data = new CollectionNpcAnimationData { UsePrefab = true, animResourcePath = "CollectionAnims/Pipsy", animatorNpcType = 2 };
            var anim = new CollectionNpcAnimationLoader(runner).GetAnimInstanceAsync("Pipsy", data, parent);
            WaitFor(anim);
            Assert.Equal(parent, anim.anim.transform.parent);
            // The animation instance takes animatorNpcType from the data as its NpcType parameter.
            Assert.Equal(2, anim.anim.GetComponent<Animator>().GetInteger("NpcType"));
            var sprite = anim.anim.GetComponentInChildren<SpriteRenderer>();
            // The sprite is fully opaque and on the Default sorting layer.
            Assert.Equal((1f, "Default"), (sprite.color.a, sprite.sortingLayerName));
        }

        [Fact]
        public void LoadersHandNullToTheCallbackOnUnknownIdEmptyPathOrMissingPrefab()
        {
            Game.Start();
            var runner = Game.Get<CollectionPanesController>("CollectionPanes");
            var loader = new CollectionNpcAnimationLoader(runner);
            string downloads = System.IO.Path.Combine(Application.persistentDataPath, "downloads");
            System.IO.Directory.CreateDirectory(downloads);
            // A placeholder atlas in downloads lets the atlas cases get past the atlas file
            // lookup.
            System.IO.File.WriteAllText(System.IO.Path.Combine(downloads, "Pipsy.atlas"), "{}");
            var cases = new[]
            {
                new CollectionNpcAnimationData { UsePrefab = true, animResourcePath = "" },
                new CollectionNpcAnimationData { UsePrefab = true, animResourcePath = "CollectionAnims/Nobody" },
                new CollectionNpcAnimationData { AtlasFilename = "Pipsy.atlas", TextureFilenames = new[] { "Pipsy.png" } },
                new CollectionNpcAnimationData { AtlasFilename = "Pipsy.atlas", TextureFilenames = new string[0] },
            };
            // The cases are an empty prefab path, a prefab that does not exist, atlas data with a
            // texture file that is not written, and atlas data with no textures. Each must answer
            // null without throwing.
            foreach (var data in cases)
            {
                var anim = loader.GetAnimInstanceAsync("Pipsy", data);
                WaitFor(anim);
                Assert.Null(anim.anim);
            }
            var graphic = new CollectionNpcGraphicLoader(runner).GetGraphicInstanceAsync("Nobody");
            WaitFor(graphic);
            Assert.Null(graphic.graphic);
            // Five lookups answer null, and exactly four log lines carry one of these phrases.
            Assert.Equal(4, EngineHost.Log.Count(l => l.Contains("empty path") || l.Contains("null loadedPrefab") || l.Contains("find npcAnimData") || l.Contains("missingAtLeastOneFile")));
        }
    }
}
