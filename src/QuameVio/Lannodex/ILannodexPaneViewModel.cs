/*
 * Contract for the characters pane: separate ordered mission and event lists, latest unlock,
 * placemat model, badge flag, and placing, unlocked-list and info actions.
 */
using System.Collections.Generic;

namespace QuameVio.Lannodex
{
    public interface ILannodexPaneViewModel
    {
        List<MivilinData> OrderedMissionLannodexList { get; }

        List<MivilinData> OrderedEventLannodexList { get; }

        string RecentlyUnlockedMivilinId { get; }

        PlacematModel Model { get; }

        bool ShouldBadge { get; }

        void PlaceMivilin(InventoryMivilinItem npcItem);

        List<string> GetUnlockedLannodexList();

        void InfoButtonClicked();
    }
}
