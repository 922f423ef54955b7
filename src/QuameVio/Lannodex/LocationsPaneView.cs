/*
 * Builds and clears the grid of location tiles. A refresh shows the pane, then creates or reuses
 * one tile per database location plus a trailing coming-soon tile, and gives each tile a new view
 * model. After waiting for the end of the frame it recomputes the layout and shows the FTUE marker
 * and button. HidePane reverses this: it records seen locations, hides the pane, destroys the
 * tiles and unhooks the FTUE button.
 */
using System.Collections;
using QuameVio.Lannodex.Collection;
using QuameVio.Windowing;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
	public class LocationsPaneView : BaseView<ILocationsPaneViewModel>
	{
		[SerializeField]
		private CanvasGroup m_actualLocationsPaneCanvasGroup;

		[SerializeField]
		private LocationItemView m_LocationItemViewPrefab;

		[SerializeField]
		private GridLayoutGroup m_listItemParent;

		[SerializeField]
		private GameObject m_badgeObject;

		[SerializeField]
		private ContentSizeFitter m_contentSizeFitter;

		[SerializeField]
		private GameObject m_ftueScreenLocation;

		[SerializeField]
		private Button m_ftueButton;

		/// <summary>
		/// The pane starts inactive, and its GameObject must be active again before RefreshView can
		/// start its coroutine.
		/// </summary>
		private void Start()
		{
			base.gameObject.SetActive(false);
		}

		public void HidePane()
		{
			base.ViewModel.SaveLocationsSeen();
			m_actualLocationsPaneCanvasGroup.alpha = 0f;
			int childCount = m_listItemParent.transform.childCount;
			for (int i = 0; i < childCount; i++)
			{
				// Object.Destroy takes effect at the end of the frame, so indexing the children by
				// i stays valid through the loop.
				Object.Destroy(m_listItemParent.transform.GetChild(i).gameObject);
			}
			// The cached views are destroyed with the children, so a later refresh builds new ones.
			base.ViewModel.LocationItemViews.Clear();
			if (m_ftueButton)
			{
				m_ftueButton.onClick.RemoveListener(HandleFtueButtonClicked);
			}
		}

		private IEnumerator SetDisplayRoutine()
		{
			m_actualLocationsPaneCanvasGroup.alpha = 1f;
			yield return StartCoroutine(CreateLocationViews());
			yield return new WaitForEndOfFrame();
			if (m_contentSizeFitter)
			{
				// Turning the fitter off and on again makes it recompute the content size for the
				// newly added tiles.
				m_contentSizeFitter.enabled = false;
				m_contentSizeFitter.enabled = true;
			}
			yield return new WaitForEndOfFrame();
			m_ftueScreenLocation.SetActive(base.ViewModel.ShouldShowFTUELocation);
			if (m_ftueButton)
			{
				// Removing the listener before adding it keeps exactly one listener when the pane
				// is refreshed more than once.
				m_ftueButton.onClick.RemoveListener(HandleFtueButtonClicked);
				m_ftueButton.onClick.AddListener(HandleFtueButtonClicked);
			}
		}

		private IEnumerator CreateLocationViews()
		{
			yield return null;
			bool shouldBadge = false;
			CollectionLocationData[] locations = base.ViewModel.GetAllLocations();
			for (int i = 0; i < locations.Length; i++)
			{
				string locationId = locations[i].Id;
				LocationItemView locationItemView;
				if (!base.ViewModel.LocationItemViews.TryGetValue(locationId, out locationItemView))
				{
					locationItemView = Object.Instantiate(m_LocationItemViewPrefab, m_listItemParent.transform);
					base.ViewModel.LocationItemViews[locationId] = locationItemView;
				}
				// A new view model is made on every refresh, even for a reused tile, so the
				// locked, current and seen states match the save at that moment.
				LocationItemViewModel locationItemViewModel = new LocationItemViewModel(locations[i], base.ViewModel.CollectionFSM, false);
				locationItemView.ViewModel = locationItemViewModel;
				base.ViewModel.LocationItemViewModels[locationId] = locationItemViewModel;
				if (!locationItemViewModel.IsLocationSeen && !locationItemViewModel.LocationIsLocked)
				{
					shouldBadge = true;
				}
				locationItemViewModel.LocationClickedEvent -= delegate
				{
					base.ViewModel.HandleLocationClicked();
				};
				locationItemViewModel.LocationClickedEvent += delegate
				{
					base.ViewModel.HandleLocationClicked();
				};
			}
			string comingSoonId = "comingSoonItem";
			LocationItemView comingSoonItemView;
			if (!base.ViewModel.LocationItemViews.TryGetValue(comingSoonId, out comingSoonItemView))
			{
				comingSoonItemView = Object.Instantiate(m_LocationItemViewPrefab, m_listItemParent.transform);
				base.ViewModel.LocationItemViews[comingSoonId] = comingSoonItemView;
			}
			// The coming-soon tile reuses the last location's data, so the database must return at
			// least one location. This view model is not stored in LocationItemViewModels, so
			// SaveLocationsSeen and FtueButtonClicked ignore it.
			LocationItemViewModel viewModel = new LocationItemViewModel(locations[locations.Length - 1], base.ViewModel.CollectionFSM, true);
			comingSoonItemView.ViewModel = viewModel;
			m_badgeObject.SetActive(shouldBadge);
		}

		private void HandleFtueButtonClicked()
		{
			base.ViewModel.FtueButtonClicked();
		}

		protected override void RefreshView()
		{
			StartCoroutine(SetDisplayRoutine());
		}

		protected override void RefreshProperty(string key)
		{
			RefreshView();
		}
	}
}
