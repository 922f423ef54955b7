/*
 * Contract for the decorations pane: ordered decoration data, latest unlock, placemat model, badge
 * flag, and placing, unlocked-list and info actions.
 */
using System.Collections.Generic;

namespace QuameVio.Lannodex
{
    public interface IDecorationsPaneViewModel
    {
        List<MivilinData> OrderedDecorationsList { get; }

        string RecentlyUnlockedDecorationId { get; }

        PlacematModel Model { get; }

        bool ShouldBadge { get; }

        void PlaceDecoration(InventoryMivilinItem npcItem);

        List<string> GetUnlockedDecorationsList();

        void InfoButtonClicked();
    }
}
