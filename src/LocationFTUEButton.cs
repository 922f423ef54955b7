/*
 * Switches the collection to a location id set in the Inspector when the button is pressed: it
 * closes popups, makes that id current, adds it to the seen list if absent, then sends an event to
 * the PlayMakerFSM on the scene object named CollectionController.
 */
using UnityEngine;

public class LocationFTUEButton : MonoBehaviour
{
	[SerializeField]
	private string m_locationID;

	private const string EventName = "LocationBackgroundChange";

	public void OnClick()
	{
		LogIt.Tom("trying to change locations");
		QuameVio.Popups.NewPopupService.Instance.CloseAllPopups();
		QuameVio.Lannodex.LannodexSaveService.Instance.playerData.CurrentCollectionLocationId = m_locationID;
		if (!QuameVio.Lannodex.LannodexSaveService.Instance.playerData.locationsSeenInventory.Contains(m_locationID))
		{
			QuameVio.Lannodex.LannodexSaveService.Instance.playerData.locationsSeenInventory.Add(m_locationID);
		}
		GameObject.Find("CollectionController").GetComponent<PlayMakerFSM>().SendEvent(EventName);
	}
}
