/*
 * Cross-checks the Locations pane against the database itself. It expects one tile per location in
 * database order plus a trailing coming-soon tile. Each name must match the localized text, and
 * each button must be pressable exactly when RequiredLevelNumber <= highestLevelCompletedIndex +
 * 1.
 */
using System.Linq;
using QuameVio.Lannodex.Collection;
using UnityEngine.UI;
using Player;
using Xunit;

namespace Lannodex.Tests
{
    public class LocationsTests
    {
        [Fact]
        public void LocationsTabShowsOneTilePerLocationInOrderPlusComingSoon()
        {
            Game.Start();

            Game.Click("LocationsTabButton");
            Game.Wait(1);

            var locations = CollectionLocationDatabase.Instance.GetAllLocations();
            var tiles = Session.FindAll("LocationItemView(Clone)");
            Assert.Equal(locations.Length + 1, tiles.Count);
            for (int i = 0; i < locations.Length; i++)
            {
                var name = tiles[i].transform.Find("PrettyNameLocalizer").GetComponent<Text>().text;
                Assert.Equal(QuameVio.Frameworks.Localization.Localization.GetText(locations[i].NameLocalizationId), name);
                // For example, a required level of 1 is unlocked at index 0, while level 5 needs
                // index 4 or more.
                bool unlocked = locations[i].RequiredLevelNumber <= Game.Save.highestLevelCompletedIndex + 1;
                Assert.Equal(unlocked, tiles[i].transform.Find("Button").GetComponent<Button>().interactable);
            }
            // Ensures at least one location needs more than level 1, so a locked tile can occur
            // and the interactable check is not trivially true.
            Assert.Contains(locations, l => l.RequiredLevelNumber > 1);
        }
    }
}
