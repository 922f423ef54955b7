/*
 * Drives the running game through its Locations pane and checks what location tiles show and where
 * the Go To buttons lead. Each test boots a session with a seeded save and clicks by object path.
 * It then asserts on UI state, the saved location fields and the engine log. The location database
 * is a static singleton and may be replaced by a file in the downloads folder, so the constructor
 * and Dispose clear it around every test. ClickAndWatchBackground is the shared check: a
 * background change must happen behind a full blackout.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Player;
using QuameVio.Lannodex;
using QuameVio.Lannodex.Collection;
using QuameVio.Popups;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Lannodex.Tests
{
    public class GoToLocationTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so this runs before each test and guarantees no
        /// database cached by an earlier test is reused.
        /// </summary>
        public GoToLocationTests()
        {
            ResetLocationDatabase();
        }

        public void Dispose()
        {
            ResetLocationDatabase();
        }

        /// <summary>
        /// The cached database and the Resources asset it overwrote with a downloaded file.
        /// </summary>
        static void ResetLocationDatabase()
        {
            EngineHost.Reset();
            // Writing null into the private static field forces the next Instance access to load
            // again, which is how a freshly written download file gets picked up.
            typeof(CollectionLocationDatabase).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        static void OpenLocations()
        {
            Game.Click("LocationsTabButton");
            // The one second lets the pane slide in and its tiles be instantiated before callers
            // query them.
            Game.Wait(1);
        }

        /// <summary>
        /// Clicks, then runs two seconds of frames: the background may change only while the screen
        /// is black, the screen must reach black and clear again. Returns the texture shown at the end.
        /// </summary>
        static string ClickAndWatchBackground(string button, int n = 1)
        {
            var background = Game.Get<RawImage>("BackgroundRawImage");
            var blackout = Game.Get<Image>("BlackoutImage");
            // Starts from the texture shown before the click, so any later reference change counts
            // as a swap.
            var shown = background.texture;
            float darkest = 0f;
            Game.Click(button, n);
            for (int i = 0; i < 120; i++)
            {
                // A disabled blackout counts as alpha 0, so darkest only reaches 1 if the overlay
                // was both on and opaque on some frame.
                darkest = Mathf.Max(darkest, blackout.enabled ? blackout.color.a : 0f);
                if (background.texture != shown)
                {
                    Assert.True(blackout.enabled && blackout.color.a == 1f, "the background changed before the screen was black");
                    shown = background.texture;
                }
                EngineHost.Frame();
            }
            // Requires that the screen actually went fully black at least once, even when the
            // texture never changed, as in the unknown-location case.
            Assert.Equal(1f, darkest);
            // After 120 frames the fade must have finished and switched the overlay off.
            Assert.False(blackout.enabled);
            return shown.name;
        }

        [Fact]
        public void LocationsPaneBadgesNewUnlockedTilesAndMarksThemSeenWhenHidden()
        {
            // Index 4 unlocks the first two tiles. With the rule RequiredLevelNumber <= index + 1
            // that means up to level 5, while the third tile asks for level 12.
            Game.Start(save => save.highestLevelCompletedIndex = 4);
            Assert.NotNull(Game.Find("LocationsTabBadge"));
            OpenLocations();

            Assert.NotNull(Game.Find("LocationsPaneView/BadgeObject"));
            // Only the two unlocked tiles carry a new badge, and the locked third one does not.
            Assert.Equal(2, Session.FindAll("LocationItemView(Clone)/BadgeIcon").Count);
            Assert.Null(Game.Find("LocationItemView(Clone)/BadgeIcon", 3));
            // Tile indexes here are 1-based: tile 2 is unlocked, so its unlock text is hidden.
            Assert.False(Game.Get<Text>("LocationItemView(Clone)/UnlocksAtText", 2).enabled);
            var locked = Game.Get<Text>("LocationItemView(Clone)/UnlocksAtText", 3);
            Assert.True(locked.enabled);
            Assert.Equal("Unlocks at level 12", locked.text);

            // Clicking the open tab again closes the pane, and the four-second wait covers its
            // slide-out and removal.
            Game.Click("LocationsTabButton");
            Game.Wait(4);
            Assert.Null(Game.Find("LocationsPaneView"));
            // Hiding the pane records every unlocked tile as seen, in tile order, which also
            // clears the tab badge.
            Assert.Equal(new[] { "springLocation", "winterLocation" }, Game.Save.locationsSeenInventory);
            Assert.Null(Game.Find("LocationsTabBadge"));

            OpenLocations();
            Assert.Null(Game.Find("LocationsPaneView/BadgeObject"));
            Assert.Empty(Session.FindAll("LocationItemView(Clone)/BadgeIcon"));
        }

        [Theory]
        [InlineData(11, "winterLocation", "springLocation winterLocation beachLocation", "3 4 3 5", 0)]
        [InlineData(4, "beachLocation", "", "2 2 4 5", 2)]
        public void TileArtStateIsComingSoonThenCurrentThenSeenThenNewThenLocked(int levelIndex, string current, string seen, string states, int sounds)
        {
            Game.Start(save =>
            {
                save.highestLevelCompletedIndex = levelIndex;
                save.CurrentCollectionLocationId = current;
                save.locationsSeenInventory.AddRange(seen.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            });
            OpenLocations();

            // Each tile's animator State integer encodes its art state. Tiles are read in scene
            // order, and the coming-soon tile comes last.
            var shown = Session.FindAll("LocationItemView(Clone)").Select(t => t.GetComponent<Animator>().GetInteger("State"));
            Assert.Equal(states, string.Join(" ", shown));
            Assert.Equal(sounds, EngineHost.Log.Count(l => l.Contains("PlayOneShot LocationUnlock")));
        }

        [Theory]
        [InlineData("LocationItemView(Clone)/Button", 2)]
        [InlineData("FtueButton", 1)]
        [InlineData("LocationFTUEButton", 1)]
        public void GoingToALocationClosesPopupsKeepsItAndFadesToItsBackground(string button, int n)
        {
            Game.Start(save => save.highestLevelCompletedIndex = 4);
            Game.Wait(1);
            // A level-4 start opens at least one popup by itself. The test then checks that going
            // to a location closes them all.
            Assert.NotEmpty(NewPopupService.Instance.OpenPopups);
            Assert.Equal("springLocation_bg", Game.Get<RawImage>("BackgroundRawImage").texture.name);
            // The location FTUE button is clicked from the home screen. The other two paths open
            // the pane first, where the FTUE screen is expected.
            if (button != "LocationFTUEButton")
            {
                OpenLocations();
                Assert.NotNull(Game.Find("FtueScreenLocation"));
            }

            Assert.Equal("winterLocation_bg", ClickAndWatchBackground(button, n));
            Assert.Empty(NewPopupService.Instance.OpenPopups);
            Assert.Equal("winterLocation", Game.Save.CurrentCollectionLocationId);
            // Only the destination is marked seen. The whole-pane marking happens on hide, and
            // that does not run before these asserts.
            Assert.Equal(new[] { "winterLocation" }, Game.Save.locationsSeenInventory);
        }

        [Fact]
        public void FsmStartShowsTheSavedBackgroundAndAnUnknownLocationKeepsIt()
        {
            Game.Start(save => save.CurrentCollectionLocationId = "winterLocation");
            Game.Wait(0.5f);
            Assert.Equal("winterLocation_bg", Game.Get<RawImage>("BackgroundRawImage").texture.name);

            // Points the FTUE button at an id that is absent from the database, through its
            // private serialized field.
            Scenes.Set(Game.Get<LocationFTUEButton>("LocationFTUEButton"), "m_locationID", "moonLocation");
            // An unknown id still runs the full blackout, since the helper asserts the screen went
            // black, but the saved background stays.
            Assert.Equal("winterLocation_bg", ClickAndWatchBackground("LocationFTUEButton"));
        }

        [Fact]
        public void DownloadedDatabaseReplacesTheLocationsShown()
        {
            Game.Start(save =>
            {
                // The file goes into the downloads folder under persistentDataPath inside the save
                // callback, so it exists before the game reads the database.
                string downloads = Path.Combine(Application.persistentDataPath, "downloads");
                Directory.CreateDirectory(downloads);
                File.WriteAllText(Path.Combine(downloads, "CollectionLocationDatabase.json"), "{\"m_locations\":["
                    + "{\"Id\":\"beachLocation\",\"NameLocalizationId\":\"Location_Beach\",\"ThumbnailFilename\":\"beachLocation_thumb\",\"TextureFilename\":\"beachLocation_bg\",\"RequiredLevelNumber\":1},"
                    + "{\"Id\":\"springLocation\",\"NameLocalizationId\":\"Location_Spring\",\"ThumbnailFilename\":\"springLocation_thumb\",\"TextureFilename\":\"springLocation_bg\",\"RequiredLevelNumber\":3}]}");
                // Clears any database loaded while the session was being prepared, so the
                // downloaded file takes effect.
                ResetLocationDatabase();
            });
            OpenLocations();

            var names = Session.FindAll("LocationItemView(Clone)/PrettyNameLocalizer").Select(t => t.GetComponent<Text>().text);
            // Two downloaded entries yield three tiles, because the coming-soon tile is appended
            // after them.
            Assert.Equal(new[] { "Sunny Beach", "Spring Meadow", "Spring Meadow" }, names);
            // Tile 1 is beach with required level 1, so it can be pressed on a fresh save.
            Assert.True(Game.Get<Button>("LocationItemView(Clone)/Button", 1).interactable);
            Assert.Equal("Unlocks at level 3", Game.Get<Text>("LocationItemView(Clone)/UnlocksAtText", 2).text);
        }

        [Fact]
        public void DatabaseUnlocksAtTheLevelStepsOverUnlockedLocationsAndLooksUpIds()
        {
            Game.Start();
            var db = CollectionLocationDatabase.Instance;
            // GetLocationData returns a nullable, null for unknown or empty ids, so Value is safe
            // only for a listed id.
            var winter = db.GetLocationData("winterLocation").Value;
            var data = new LannodexPlayerData { highestLevelCompletedIndex = 3 };
            // Winter stays locked at index 3 and unlocks at 4, which places its required level at
            // 5 under the index + 1 rule.
            Assert.False(CollectionLocationDatabase.IsUnlocked(winter, data));
            data.highestLevelCompletedIndex = 4;
            Assert.True(CollectionLocationDatabase.IsUnlocked(winter, data));

            // With the default order spring, winter, beach and beach still locked at index 4, the
            // next unlocked location after winter wraps round to spring.
            Assert.Equal("springLocation", db.GetNextLocation("winterLocation", data));
            // An unknown current id falls back to the first location.
            Assert.Equal("springLocation", db.GetNextLocation("moonLocation", data));
            data.highestLevelCompletedIndex = 11;
            Assert.Equal("beachLocation", db.GetNextLocation("winterLocation", data));

            // GetPrevLocation returns an empty string both for the first location and for an
            // unknown id, and otherwise returns the preceding entry.
            Assert.Equal(new[] { "", "", "springLocation" }, new[] { "springLocation", "moonLocation", "winterLocation" }.Select(db.GetPrevLocation));
            Assert.Null(db.GetLocationData(""));
            Assert.Null(db.GetLocationData("moonLocation"));
            Assert.Equal("winterLocation_bg", winter.TextureFilename);
        }
    }
}
