/*
 * Displays the lannodex pane from an ILannodexPaneViewModel, using fixed arrays of pre-built item
 * views for the mission and event sections. A refresh makes the pane visible, hooks the info
 * button and fills each item in turn from the view model's ordered lists, waiting for each to
 * finish its setup. Once all items are filled, it scrolls to the newly unlocked item and plays its
 * unlock sequence when badging is on. HidePane reverses this by hiding the pane, removing every
 * item and unhooking the info button.
 */
using System.Collections;
using System.Collections.Generic;
using QuameVio.Windowing;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
	public class LannodexPaneView : BaseView<ILannodexPaneViewModel>
	{
		[SerializeField] private CanvasGroup m_actualLannodexPaneCG;
		[SerializeField] private InventoryMivilinItem m_inventoryMivilinItem;
		[SerializeField] private RectTransform m_missionGridParent;
		[SerializeField] private RectTransform m_eventLannodexGridParent;
		[SerializeField] private ScrollRect scrollRect;

		[SerializeField]
		private ContentSizeFitter m_contentSizeFitter;
		
		[SerializeField] private Button m_infoButton;
		
		/// <summary>
		/// Set while items are filled, then read and cleared by CenterOnLastUnlocked.
		/// </summary>
		private InventoryMivilinItem m_lastRecentlyUnlockedMivilin;
		
		public InventoryMivilinItem[] missionMivilinItems;
		public InventoryMivilinItem[] eventMivilinItems;

		public InventoryMivilinItem InventoryMivilinItemPrefab
		{
			get { return m_inventoryMivilinItem; }
		}

		public RectTransform MissionGridParent
		{
			get { return m_missionGridParent; }
		}
		
		public RectTransform EventGridParent
		{
			get { return m_eventLannodexGridParent; }
		}
		
		private void Start()
		{
			// Deactivates the object on its first frame, so it stays hidden until something
			// activates it again.
			gameObject.SetActive(false);
		}

		public void HidePane()
		{
			// Alpha 0 hides the pane without deactivating the object.
			m_actualLannodexPaneCG.alpha = 0;

			for (int i = 0; i < missionMivilinItems.Length; i++)
			{
				missionMivilinItems[i].RemoveItem();
			}

			for (int i = 0; i < eventMivilinItems.Length; i++)
			{
				eventMivilinItems[i].RemoveItem();
			}
			
			if (m_infoButton)
			{
				m_infoButton.onClick.RemoveListener(ViewModel.InfoButtonClicked);
			}
		}
		
		private IEnumerator SetDisplayRoutine()
		{
			if (m_infoButton)
			{
				// Removing first keeps a single listener across repeated refreshes.
				m_infoButton.onClick.RemoveListener(ViewModel.InfoButtonClicked);
				m_infoButton.onClick.AddListener(ViewModel.InfoButtonClicked);
			}

			m_actualLannodexPaneCG.alpha = 1;
			
			// Centering waits for every item to finish, since it needs their final layout
			// positions.
			yield return StartCoroutine(CreateMivilinViews());

			CenterOnLastUnlocked();
		}

		private IEnumerator CreateMivilinViews()
		{
			List<string> unlockedLannodexList = ViewModel.GetUnlockedLannodexList();
			
			// A section is filled only when its array length matches the view model's list count;
			// otherwise the whole section is skipped with an error logged, leaving those items as
			// they were.
			if (missionMivilinItems.Length == ViewModel.OrderedMissionLannodexList.Count)
			{
				for (int i = 0; i < ViewModel.OrderedMissionLannodexList.Count; i++)
				{
					InventoryMivilinItem tempItem = missionMivilinItems[i];
					tempItem.transform.localPosition = Vector3.zero;
					tempItem.InitItem(ViewModel.OrderedMissionLannodexList[i]);

					// InitItem has dropped the handlers of an earlier refresh, so the item holds
					// this one only.
					System.Action<InventoryMivilinItem> npcPlaceAction = delegate(InventoryMivilinItem npcItem)
					{
						ViewModel.PlaceMivilin(npcItem);
					};

					tempItem.PlaceClickedEvent -= npcPlaceAction;
					tempItem.PlaceClickedEvent += npcPlaceAction;

					if (unlockedLannodexList.Contains(ViewModel.OrderedMissionLannodexList[i].mivilinId))
					{
						// True for at most the item whose id equals the view model's single recent
						// id.
						bool isNewItemToShow = ViewModel.RecentlyUnlockedMivilinId == ViewModel.OrderedMissionLannodexList[i].mivilinId;

						if (isNewItemToShow && ViewModel.ShouldBadge)
						{
							m_lastRecentlyUnlockedMivilin = tempItem;
						}

						tempItem.IsStored = false;
						// An item is marked stored when the placemat model has an entry with its
						// NPC id whose location equals the INVENTORY name; any other location
						// leaves it false.
						for (int k = 0; k < ViewModel.Model.npcs.Length; k++)
						{
							if (ViewModel.Model.npcs[k].npcId == tempItem.NpcId &&
							    ViewModel.Model.npcs[k].location == CollectionScreenLocations.INVENTORY.ToString())
							{
								tempItem.IsStored = true;
								break;
							}
						}

						tempItem.UnlockMivilin(isNewItemToShow);
					}
					else
					{
						tempItem.LockMivilin();
					}

					// The next item is not started until this one reports its setup done, checked
					// once per frame.
					yield return new WaitWhile(() => tempItem.InitDone == false);

					if (m_contentSizeFitter)
					{
						// Disabling and re-enabling the fitter makes it recalculate the content
						// size, so the scroll area grows with each finished item.
						m_contentSizeFitter.enabled = false;
						m_contentSizeFitter.enabled = true;
					}
				}
			}
			else
			{
				LogIt.Error(this, "There are missing items in the mission lannodex tab. Please make sure the correct amount of InventoryMivilinItems are created in the hud prefab.");
			}

			if (eventMivilinItems.Length == ViewModel.OrderedEventLannodexList.Count)
			{
				for (int i = 0; i < ViewModel.OrderedEventLannodexList.Count; i++)
				{
					InventoryMivilinItem tempItem = eventMivilinItems[i];
					tempItem.transform.localPosition = Vector3.zero;
					tempItem.InitItem(ViewModel.OrderedEventLannodexList[i]);

					System.Action<InventoryMivilinItem> npcPlaceAction = delegate(InventoryMivilinItem npcItem)
					{
						ViewModel.PlaceMivilin(npcItem);
					};

					tempItem.PlaceClickedEvent -= npcPlaceAction;
					tempItem.PlaceClickedEvent += npcPlaceAction;

					if (unlockedLannodexList.Contains(ViewModel.OrderedEventLannodexList[i].mivilinId))
					{
						bool isNewItemToShow = ViewModel.RecentlyUnlockedMivilinId == ViewModel.OrderedEventLannodexList[i].mivilinId;

						if (isNewItemToShow && ViewModel.ShouldBadge)
						{
							m_lastRecentlyUnlockedMivilin = tempItem;
						}

						tempItem.IsStored = false;
						for (int k = 0; k < ViewModel.Model.npcs.Length; k++)
						{
							if (ViewModel.Model.npcs[k].npcId == tempItem.NpcId &&
							    ViewModel.Model.npcs[k].location == CollectionScreenLocations.INVENTORY.ToString())
							{
								tempItem.IsStored = true;
								break;
							}
						}

						tempItem.UnlockMivilin(isNewItemToShow);
					}
					else
					{
						tempItem.LockMivilin();
					}

					yield return new WaitWhile(() => tempItem.InitDone == false);
					
					if (m_contentSizeFitter)
					{
						m_contentSizeFitter.enabled = false;
						m_contentSizeFitter.enabled = true;
					}
				}
			}
			else
			{
				LogIt.Error(this, "There are missing items in the mission lannodex tab. Please make sure the correct amount of InventoryMivilinItems are created in the hud prefab.");
			}
		}
		
		private void CenterOnLastUnlocked()
		{
			if (m_lastRecentlyUnlockedMivilin != null)
			{
				CenterOnItem(m_lastRecentlyUnlockedMivilin.transform);
				m_lastRecentlyUnlockedMivilin.ShowUnlockSequence();
			}

			// Cleared so a later refresh with no new unlock does not scroll back to this item.
			m_lastRecentlyUnlockedMivilin = null;
		}

		private void CenterOnItem(Transform target)
		{
			// Moving the content by the negative of the target's world y places the target at
			// world y 0.
			float targetOffset = -target.position.y;

			RectTransform contentRect = scrollRect.content;
			contentRect.position += Vector3.up * targetOffset;

			RectTransform scrollRectTransform = scrollRect.GetComponent<RectTransform>();
			// The rest limits that shift: it measures the content's corners in the scroll rect's
			// local space and compares them with the view rect.
			Bounds viewBounds = new Bounds(scrollRectTransform.rect.center, scrollRectTransform.rect.size);
			Vector3 viewBoundMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			Vector3 viewBoundMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
			Matrix4x4 viewWorldToLocalMatrix = scrollRectTransform.worldToLocalMatrix;
			Vector3[] viewWorldCorners = new Vector3[4];
			scrollRect.content.GetWorldCorners(viewWorldCorners);
			for (int j = 0; j < 4; j++)
			{
				Vector3 viewChildLocalCorner = viewWorldToLocalMatrix.MultiplyPoint3x4(viewWorldCorners[j]);
				viewBoundMin = Vector3.Min(viewChildLocalCorner, viewBoundMin);
				viewBoundMax = Vector3.Max(viewChildLocalCorner, viewBoundMax);
			}
			Bounds childBounds = new Bounds(viewBoundMin, Vector3.zero);
			childBounds.Encapsulate(viewBoundMax);

			// If the content's bottom now sits above the view's bottom, the content is pushed down
			// by the gap, so a view bottom of -300 and a content bottom of -200 give a push of
			// 100; otherwise, if its top sits below the view's top, it is pushed up by that gap.
			if (childBounds.min.y > viewBounds.min.y)
			{
				float push = childBounds.min.y - viewBounds.min.y;
				scrollRect.content.anchoredPosition -= Vector2.up * push;
			}
			else if (childBounds.max.y < viewBounds.max.y)
			{
				float push = viewBounds.max.y - childBounds.max.y;
				scrollRect.content.anchoredPosition += Vector2.up * push;
			}
		}

		protected override void RefreshView()
		{
			// A refresh before HidePane replaces the routine still filling the items.
			StopAllCoroutines();
			StartCoroutine(SetDisplayRoutine());
		}

		protected override void RefreshProperty(string key)
		{
			// Any property change, whatever its key, restarts the full display routine.
			RefreshView();
		}
	}
}
