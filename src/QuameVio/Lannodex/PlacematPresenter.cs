/*
 * Exposes the saved placemat and the current location to the collection screen and edits them in
 * place. Model and CurrentLocationId always reach through LannodexSaveService.Instance, so they
 * follow a reloaded save. Setting Model, or moving a known character, writes the save at once. The
 * presenter also tracks which character is being repositioned and can switch the scroll view on
 * and off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
    public enum CollectionScreenLocations { INVENTORY }

    /// <summary>
    /// The placemat, as a view over the save: the model and the current location are the player
    /// data's, and every change is saved.
    /// </summary>
    public class PlacematPresenter : MonoBehaviour
    {
        [SerializeField] private ScrollRect m_scrollRect;

        private string m_repositioningNpcId;

        public string RepositioningNpcId
        {
            get { return m_repositioningNpcId; }
        }

        private static LannodexPlayerData Data
        {
            get { return LannodexSaveService.Instance.playerData; }
        }

        public PlacematModel Model
        {
            get { return Data.placematPositions; }
            set
            {
                Data.placematPositions = value;
                LannodexSaveService.Instance.Save();
            }
        }

        public string CurrentLocationId
        {
            get { return Data.CurrentCollectionLocationId; }
        }

        public int GetNpcCountFromCurrentLocation()
        {
            int count = 0;
            foreach (NpcPlacematData npc in Model.npcs)
            {
                // Null slots are skipped, and an entry counts only when its location equals the
                // current id; with a null current location, entries whose location is null are
                // counted.
                if (npc != null && npc.location == CurrentLocationId)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Moves a character the model already holds; an unknown id changes nothing.
        /// </summary>
        public void SetNpcLocationInData(string npcId, string locationId, Vector3 localPosition)
        {
            foreach (NpcPlacematData npc in Model.npcs)
            {
                if (npc != null && npc.npcId == npcId)
                {
                    npc.location = locationId;
                    npc.position = localPosition;
                    // Only the first matching entry moves, and the z of localPosition is dropped
                    // when it is stored as a Vector2.
                    LannodexSaveService.Instance.Save();
                    return;
                }
            }
        }

        public void RepositionAfterPlacing(string npcId)
        {
            m_repositioningNpcId = npcId;
        }

        public void StopRepositioning()
        {
            m_repositioningNpcId = null;
        }

        public void DisableScrollRectDragging()
        {
            if (m_scrollRect)
            {
                // Disabling the whole ScrollRect component stops dragging, which stays off until
                // AllowScrollRectDragging runs.
                m_scrollRect.enabled = false;
            }
        }

        public void AllowScrollRectDragging()
        {
            if (m_scrollRect)
            {
                m_scrollRect.enabled = true;
            }
        }
    }
}
