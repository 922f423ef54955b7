/*
 * Builds two lists when constructed: the decoration NPCs to show, and the ids of those the player
 * has unlocked. Both are read from the graphic database's order and the save service's player
 * data. The constructor's order matters, because the unlocked list is built from
 * OrderedDecorationsList. Building the unlocked list also replaces the save's seen-decorations
 * list, after noting an id that was not in it as the recently unlocked one. Placing a decoration
 * is handed to the callback given at construction. The info button opens a chain of two tutorial
 * popups, the second opening when the first closes.
 */
using System;
using System.Collections.Generic;
using QuameVio.Popups;
using QuameVio.Windowing;
using UnityEngine;
using Random = UnityEngine.Random;

namespace QuameVio.Lannodex
{
	public class DecorationsPaneViewModel : BaseViewModel, IDecorationsPaneViewModel
	{
		MivilinDatabase  m_mivilinDb;

		public MivilinDatabase MivilinDb
		{
			get { return m_mivilinDb;}
			private set { SetProperty(ref m_mivilinDb, value); }
		}


		CollectionNpcGraphicDatabase m_graphicDatabase;

		public CollectionNpcGraphicDatabase GraphicDatabase
		{
			get { return m_graphicDatabase;}
			private set { SetProperty(ref m_graphicDatabase, value); }
		}

		private List<MivilinData> m_orderedDecorationsList;
		private List<string> m_unlockedDecorationsList;
		/// <summary>
		/// Stays empty when every unlocked decoration was already in the seen list.
		/// </summary>
		private string m_recentlyUnlockedDecorationId = string.Empty;
		private bool m_shouldBadge;
		/// <summary>
		/// Holds the constructor's callback; PlaceDecoration invokes it and does nothing when it is
		/// null.
		/// </summary>
		private event Action<InventoryMivilinItem> NpcPlaceAction;

		public DecorationsPaneViewModel(MivilinDatabase _mivilinDatabase, CollectionNpcGraphicDatabase _graphicDatabase, bool _shouldBadge, Action<InventoryMivilinItem> _npcPlaceAction)
		{
			NpcPlaceAction = _npcPlaceAction;
			MivilinDb = _mivilinDatabase;
			GraphicDatabase = _graphicDatabase;
			m_shouldBadge = _shouldBadge;
			// Must run after CreateDecorationsList, since it iterates OrderedDecorationsList.
			CreateDecorationsList();
			CreateUnlockedDecorationsList();
		}

		public List<MivilinData> OrderedDecorationsList
		{
			get { return m_orderedDecorationsList; }
		}

		public string RecentlyUnlockedDecorationId
		{
			get { return m_recentlyUnlockedDecorationId; }
		}

		public PlacematModel Model
		{
			// Read from the save service on each access, not cached.
			get { return LannodexSaveService.Instance.playerData.placematPositions; }
		}

		public bool ShouldBadge
		{
			get { return m_shouldBadge; }
		}

		void CreateDecorationsList()
		{
			m_orderedDecorationsList = new List<MivilinData>();
			InitializeDecorations();
		}

		void InitializeDecorations()
		{
			// Keeps the graphic database's order, skipping entries with no Mivilin data, entries
			// that are not decorations, and entries whose id fails NpcExists.
			for (int i = 0; i < GraphicDatabase.npcGraphicData.Length; i++)
			{
				MivilinData npcData;
				if(!MivilinDb.TryGetData(GraphicDatabase.npcGraphicData[i].npcId,out npcData)) continue;
				if (npcData.npcType == NpcType.DECORATION && MivilinDb.NpcExists(npcData.mivilinId))
				{
					m_orderedDecorationsList.Add(npcData);
				}
			}
		}

		void CreateUnlockedDecorationsList()
		{
			m_unlockedDecorationsList = new List<string>();

			LannodexSaveService save = LannodexSaveService.Instance;
			// Passes one past the highest completed level index, for example 4 becomes 5.
			var decorationsCompleted = MivilinDb.GetCollectedNpcIds(save.playerData.highestLevelCompletedIndex + 1, null);
			List<MivilinData> shallowCopyOfDecorations = new List<MivilinData>(OrderedDecorationsList);

			for (int i = 0; i < shallowCopyOfDecorations.Count; i++)
			{
				var npcData = shallowCopyOfDecorations[i];
				string id = npcData.mivilinId;
				// An id counts as unlocked if it is in either the save's unlocked NPCs or the
				// collected ids.
				if (save.playerData.unlockedNPCs.Contains(id) || decorationsCompleted.Contains(id))
				{
					// When several unlocked ids are unseen, each one overwrites the last, so the
					// last in list order is kept.
					if (!LannodexSaveService.Instance.playerData.decorationsSeenInventory.Contains(id))
					{
						m_recentlyUnlockedDecorationId = id;
					}

					m_unlockedDecorationsList.Add(id);
				}
			}

			// Assigns this same list object to the save. A later construction therefore finds
			// every id unlocked now already seen and reports none as recent.
			LannodexSaveService.Instance.playerData.decorationsSeenInventory = m_unlockedDecorationsList;

		}

		public void PlaceDecoration(InventoryMivilinItem npcItem)
		{
			NpcPlaceAction?.Invoke(npcItem);
		}

		public List<string> GetUnlockedDecorationsList()
		{
			return m_unlockedDecorationsList;
		}

		public void InfoButtonClicked()
		{
			var popup = NewPopupService.Instance.GetPopup<FtueStoreMivilinPopUp>(nameof(FtueStoreMivilinPopUp));

			if (popup != null)
			{
				// Removing before adding keeps a single subscription when the info button is
				// clicked more than once.
				popup.CloseEvent -= FtueStoreMivilinPopUpOnCloseEvent;
				popup.CloseEvent += FtueStoreMivilinPopUpOnCloseEvent;
				NewPopupService.Instance.OpenAndGoToFrontOfQueue(popup);
			}
		}

		void FtueStoreMivilinPopUpOnCloseEvent()
		{
			var popup = NewPopupService.Instance.GetPopup<FtueStoreMivilinPopUp>(nameof(FtueStoreMivilinPopUp));
			if (popup != null)
			{
				popup.CloseEvent -= FtueStoreMivilinPopUpOnCloseEvent;
				NewPopupService.Instance.ClosePopup(popup);
			}
			// Runs even when the store popup lookup returns null, so the place popup still opens.
			OpenFtuePlacePopup();
		}

		void OpenFtuePlacePopup()
		{
			var popup = NewPopupService.Instance.GetPopup<FtuePlaceMivilinPopup>("FtuePlaceMivilinPopUp");

			if (popup != null)
			{
				popup.CloseEvent -= FtuePlaceMivilinPopupOnCloseEvent;
				popup.CloseEvent += FtuePlaceMivilinPopupOnCloseEvent;
				NewPopupService.Instance.OpenAndGoToFrontOfQueue(popup);
			}
		}

		void FtuePlaceMivilinPopupOnCloseEvent()
		{
			// Last step of the chain: it unsubscribes and closes, and nothing further opens.
			var popup = NewPopupService.Instance.GetPopup<FtuePlaceMivilinPopup>("FtuePlaceMivilinPopUp");
			if (popup != null)
			{
				popup.CloseEvent -= FtuePlaceMivilinPopupOnCloseEvent;
				NewPopupService.Instance.ClosePopup(popup);
			}
		}
	}
}
