/*
 * Holds the shared state of the locations pane: dictionaries of tile views and tile view models
 * keyed by location id, which the pane view fills, plus the collection FSM and the FTUE flag
 * passed in at construction. Tile clicks are forwarded through HandleLocationClicked to the single
 * callback given to the constructor.
 */
using System;
using System.Collections.Generic;
using QuameVio.Lannodex;
using QuameVio.Lannodex.Collection;
using QuameVio.Windowing;

public class LocationsPaneViewModel : BaseViewModel, ILocationsPaneViewModel, IViewModel, System.ComponentModel.INotifyPropertyChanged
{
	private Dictionary<string, LocationItemView> m_locationItemViews;

	private Dictionary<string, ILocationItemViewModel> m_locationItemViewModels;

	private PlayMakerFSM m_collectionFSM;

	private bool m_shouldShowFTUELocation;

	public Dictionary<string, LocationItemView> LocationItemViews
	{
		get
		{
			return m_locationItemViews;
		}
	}

	public Dictionary<string, ILocationItemViewModel> LocationItemViewModels
	{
		get
		{
			return m_locationItemViewModels;
		}
	}

	public PlayMakerFSM CollectionFSM
	{
		get
		{
			return m_collectionFSM;
		}
	}

	public bool ShouldShowFTUELocation
	{
		get
		{
			return m_shouldShowFTUELocation;
		}
	}

	private event Action LocationClickedEvent;

	public LocationsPaneViewModel(PlayMakerFSM _collectionFsm, bool _shouldShowFtueLocation, Action _locationClickedAction)
	{
		// The constructor's action becomes the only subscriber. A null action makes
		// HandleLocationClicked do nothing.
		LocationClickedEvent = _locationClickedAction;
		m_collectionFSM = _collectionFsm;
		m_locationItemViews = new Dictionary<string, LocationItemView>();
		m_locationItemViewModels = new Dictionary<string, ILocationItemViewModel>();
		m_shouldShowFTUELocation = _shouldShowFtueLocation;
	}

	public CollectionLocationData[] GetAllLocations()
	{
		return CollectionLocationDatabase.Instance.GetAllLocations();
	}

	public void HandleLocationClicked()
	{
		if (this.LocationClickedEvent != null)
		{
			this.LocationClickedEvent();
		}
	}

	/// <summary>
	/// Throws KeyNotFoundException unless a view model is stored under the key winterLocation, so
	/// the pane view must have built its tiles first.
	/// </summary>
	public void FtueButtonClicked()
	{
		LocationItemViewModels["winterLocation"].GoToLocation();
	}

	/// <summary>
	/// Adds the key of every unlocked tile to the seen list, skipping ids already present so the
	/// list gains no duplicates.
	/// </summary>
	public void SaveLocationsSeen()
	{
		foreach (KeyValuePair<string, ILocationItemViewModel> locationItemViewModel in LocationItemViewModels)
		{
			if (!locationItemViewModel.Value.LocationIsLocked && !LannodexSaveService.Instance.playerData.locationsSeenInventory.Contains(locationItemViewModel.Key))
			{
				LannodexSaveService.Instance.playerData.locationsSeenInventory.Add(locationItemViewModel.Key);
			}
		}
	}
}
