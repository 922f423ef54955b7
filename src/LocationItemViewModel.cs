/*
 * Presents one location tile's data for binding. The constructor copies the name, thumbnail and
 * unlock level from the location data and works out the locked and current state from the saved
 * player data, with each assignment going through SetProperty so listeners are notified.
 * GoToLocation is the click path: it raises LocationClickedEvent, and only when the location
 * differs from the current one does it close popups, update and save the player data, and fire the
 * collection state machine's event. The seen state is read from the save on each access rather
 * than cached.
 */
using System;
using System.ComponentModel;
using QuameVio.Popups;
using QuameVio.Lannodex.Collection;
using QuameVio.Windowing;

public class LocationItemViewModel : BaseViewModel, ILocationItemViewModel, IViewModel, INotifyPropertyChanged
{
	private string m_locationNameLocalizationId;

	private bool m_locationIsLocked;

	private bool m_isCurrentLocation;

	private string m_thumbnailFilename;

	private int m_unlockLevelNumber;

	private bool m_isComingSoonObject;

	private QuameVio.Lannodex.Collection.CollectionLocationData m_locationData;

	private readonly PlayMakerFSM m_collectionFsm;

	private const string EventName = "LocationBackgroundChange";

	public string LocationNameLocalizationId
	{
		get
		{
			return m_locationNameLocalizationId;
		}
		private set
		{
			SetProperty(ref m_locationNameLocalizationId, value, "LocationNameLocalizationId");
		}
	}

	public bool LocationIsLocked
	{
		get
		{
			return m_locationIsLocked;
		}
		private set
		{
			LogIt.Garth(this, "Setting LocationisLocked for " + m_locationData.Id + " to " + value);
			SetProperty(ref m_locationIsLocked, value, "LocationIsLocked");
		}
	}

	public bool IsCurrentLocation
	{
		get
		{
			return m_isCurrentLocation;
		}
		private set
		{
			SetProperty(ref m_isCurrentLocation, value, "IsCurrentLocation");
		}
	}

	public string ThumbnailFilename
	{
		get
		{
			return m_thumbnailFilename;
		}
		private set
		{
			SetProperty(ref m_thumbnailFilename, value, "ThumbnailFilename");
		}
	}

	public bool IsLocationSeen
	{
		get
		{
			return QuameVio.Lannodex.LannodexSaveService.Instance.playerData.locationsSeenInventory.Contains(m_locationData.Id);
		}
	}

	public event Action LocationClickedEvent;

	public int UnlockLevelNumber
	{
		get
		{
			return m_unlockLevelNumber;
		}
		private set
		{
			SetProperty(ref m_unlockLevelNumber, value, "UnlockLevelNumber");
		}
	}

	/// <summary>
	/// Fixed at construction and has no setter, so it never raises a property notification.
	/// </summary>
	public bool IsComingSoon
	{
		get
		{
			return m_isComingSoonObject;
		}
	}

	public LocationItemViewModel(QuameVio.Lannodex.Collection.CollectionLocationData locationData, PlayMakerFSM collectionFsm, bool isComingSoonObject)
	{
		// m_locationData must be assigned first, because the LocationIsLocked setter logs its Id
		// and GetIsCurrentLocation compares against it.
		m_locationData = locationData;
		m_collectionFsm = collectionFsm;
		LocationNameLocalizationId = m_locationData.NameLocalizationId;
		LocationIsLocked = !QuameVio.Lannodex.Collection.CollectionLocationDatabase.IsUnlocked(locationData, QuameVio.Lannodex.LannodexSaveService.Instance.playerData);
		IsCurrentLocation = GetIsCurrentLocation();
		ThumbnailFilename = m_locationData.ThumbnailFilename;
		UnlockLevelNumber = m_locationData.RequiredLevelNumber;
		m_isComingSoonObject = isComingSoonObject;
	}

	/// <summary>
	/// The click event fires even when this tile is already the current location. The state change
	/// and save below happen only on an actual switch.
	/// </summary>
	public void GoToLocation()
	{
		if (this.LocationClickedEvent != null)
		{
			this.LocationClickedEvent();
		}
		if (QuameVio.Lannodex.LannodexSaveService.Instance.playerData.CurrentCollectionLocationId != m_locationData.Id)
		{
			NewPopupService.Instance.CloseAllPopups();
			QuameVio.Lannodex.LannodexSaveService.Instance.playerData.CurrentCollectionLocationId = m_locationData.Id;
			if (!QuameVio.Lannodex.LannodexSaveService.Instance.playerData.locationsSeenInventory.Contains(m_locationData.Id))
			{
				QuameVio.Lannodex.LannodexSaveService.Instance.playerData.locationsSeenInventory.Add(m_locationData.Id);
			}
			QuameVio.Lannodex.LannodexSaveService.Instance.Save();
			m_collectionFsm.SendEvent(EventName);
		}
	}

	/// <summary>
	/// Returns false and logs an error when the save service, its player data or the location id is
	/// missing, so a tile is never marked current on incomplete data.
	/// </summary>
	private bool GetIsCurrentLocation()
	{
		if (QuameVio.Lannodex.LannodexSaveService.Instance == null || QuameVio.Lannodex.LannodexSaveService.Instance.playerData == null)
		{
			LogIt.Error(this, "cannot find playerData");
			return false;
		}
		string id = m_locationData.Id;
		if (string.IsNullOrEmpty(id))
		{
			LogIt.Error(this, "missing locationId");
			return false;
		}
		string currentCollectionLocationId = QuameVio.Lannodex.LannodexSaveService.Instance.playerData.CurrentCollectionLocationId;
		return id == currentCollectionLocationId;
	}
}
