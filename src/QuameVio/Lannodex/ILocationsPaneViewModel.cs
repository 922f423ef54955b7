/*
 * Contract for the locations pane: location item views and view models keyed by id, a state
 * machine, the FTUE flag, all locations, and click, FTUE-button and seen-saving actions.
 */
using System.Collections.Generic;
using QuameVio.Lannodex.Collection;

namespace QuameVio.Lannodex
{
    public interface ILocationsPaneViewModel
    {
        Dictionary<string, LocationItemView> LocationItemViews { get; }

        Dictionary<string, ILocationItemViewModel> LocationItemViewModels { get; }

        PlayMakerFSM CollectionFSM { get; }

        bool ShouldShowFTUELocation { get; }

        CollectionLocationData[] GetAllLocations();

        void HandleLocationClicked();

        void FtueButtonClicked();

        void SaveLocationsSeen();
    }
}
