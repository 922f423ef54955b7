/*
 * Displays one location tile bound to an ILocationItemViewModel. Any refresh, whether of the whole
 * view or of a single property, starts SetDisplayRoutine. That routine first loads the thumbnail
 * sprite asynchronously from Resources, and only then applies the name, button interactivity,
 * unlock text, animator state and unseen badge. Clicks are wired while the tile is enabled and
 * passed to the view model's GoToLocation.
 */
using System.Collections;
using QuameVio.Frameworks.Localization;
using QuameVio.Windowing;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
	public class LocationItemView : BaseView<ILocationItemViewModel>
	{
		[SerializeField]
		private Animator m_artAnimator;

		[SerializeField]
		private Image[] m_thumbnailImages;

		[SerializeField]
		private Button m_button;

		[SerializeField]
		private UITextLocalizer m_prettyNameLocalizer;

		[SerializeField]
		private GameObject m_badgeIcon;

		[SerializeField]
		private AudioClip m_unlockSfxClip;

		[SerializeField]
		private Text m_unlocksAtText;

		private void OnEnable()
		{
			m_button.onClick.AddListener(HandleButtonClick);
		}

		private void OnDisable()
		{
			m_button.onClick.RemoveListener(HandleButtonClick);
		}

		private void HandleButtonClick()
		{
			base.ViewModel.GoToLocation();
		}

		/// <summary>
		/// The badge shows only for an unlocked location the player has not seen. Each step before
		/// it logs and skips its work if its reference or the view model is null.
		/// </summary>
		private IEnumerator SetDisplayRoutine()
		{
			yield return SetThumbnailImagesRoutine();
			SetName();
			SetButtonInteractibility();
			SetUnlocksAtText();
			SetArtAnimator();
			m_badgeIcon.SetActive(!base.ViewModel.IsLocationSeen && !base.ViewModel.LocationIsLocked);
		}

		/// <summary>
		/// The animator is reset to state 0 with the Reset trigger before the new state is set. The
		/// branches are checked in order: current location gives 4, seen and unlocked gives 3,
		/// unseen and unlocked gives 2 and plays the unlock sound, and anything else gives 1. A
		/// coming-soon tile then overrides the result with 5, but the sound has already played if
		/// the unseen branch matched.
		/// </summary>
		private void SetArtAnimator()
		{
			if (m_artAnimator == null || base.ViewModel == null)
			{
				LogIt.Error(this, "null m_artAnimator or ViewModel");
				return;
			}
			m_artAnimator.SetInteger("State", 0);
			m_artAnimator.SetTrigger("Reset");
			int state = 1;
			if (base.ViewModel.IsCurrentLocation)
			{
				state = 4;
			}
			else if (base.ViewModel.IsLocationSeen && !base.ViewModel.LocationIsLocked)
			{
				state = 3;
			}
			else if (!base.ViewModel.IsLocationSeen && !base.ViewModel.LocationIsLocked)
			{
				if (m_unlockSfxClip)
				{
					AudioManager.instance.PlaySoundEffect(m_unlockSfxClip);
				}
				state = 2;
			}
			if (base.ViewModel.IsComingSoon)
			{
				state = 5;
			}
			m_artAnimator.SetInteger("State", state);
		}

		private void SetUnlocksAtText()
		{
			if (m_unlocksAtText == null || base.ViewModel == null)
			{
				LogIt.Error(this, "null m_unlocksAtText or ViewModel");
				return;
			}
			m_unlocksAtText.enabled = base.ViewModel.LocationIsLocked;
			// The text is built even for unlocked tiles but is shown only when the tile is locked.
			// The level number is appended right after the localized prefix, with no separator.
			m_unlocksAtText.text = Localization.GetText("UNLOCKS_AT_1.8") + base.ViewModel.UnlockLevelNumber;
		}

		private void SetButtonInteractibility()
		{
			if (m_button == null || base.ViewModel == null)
			{
				LogIt.Error(this, "null m_button or ViewModel");
				return;
			}
			m_button.interactable = !base.ViewModel.LocationIsLocked;
		}

		private void SetName()
		{
			if (m_prettyNameLocalizer == null || base.ViewModel == null)
			{
				LogIt.Error(this, "null m_prettyNameLocalizer or ViewModel");
				return;
			}
			m_prettyNameLocalizer.id = base.ViewModel.LocationNameLocalizationId;
		}

		private IEnumerator SetThumbnailImagesRoutine()
		{
			if (m_thumbnailImages == null || m_thumbnailImages.Length <= 0)
			{
				LogIt.Error(this, "missing m_thumbnailImages");
				yield break;
			}
			if (base.ViewModel == null)
			{
				LogIt.Error(this, "null ViewModel");
				yield break;
			}
			string thumbnailFilename = base.ViewModel.ThumbnailFilename;
			if (string.IsNullOrEmpty(thumbnailFilename))
			{
				LogIt.Error(this, "ThumbnailFilename not set");
				yield break;
			}
			string resourcesPath = "CollectionBackgrounds_Thumbs/" + thumbnailFilename;
			if (string.IsNullOrEmpty(resourcesPath))
			{
				LogIt.Error(this, "missing resourcesPath");
				yield break;
			}
			// The coroutine waits for the async load. A missing asset, or one that is not a
			// Sprite, is logged and leaves the images unchanged.
			ResourceRequest resourceRequest = Resources.LoadAsync<Sprite>(resourcesPath);
			yield return resourceRequest;
			if (resourceRequest.asset == null)
			{
				LogIt.Error(this, "null asset when attempting to load " + resourcesPath);
				yield break;
			}
			Sprite sprite = resourceRequest.asset as Sprite;
			if (sprite == null)
			{
				LogIt.Error(this, "null thumbnail");
				yield break;
			}
			LogIt.Garth(this, "Setting thumbnail " + sprite.name + " from resourcesPath " + resourcesPath);
			for (int i = 0; i < m_thumbnailImages.Length; i++)
			{
				m_thumbnailImages[i].sprite = sprite;
			}
		}

		protected override void RefreshView()
		{
			StartCoroutine(SetDisplayRoutine());
		}

		/// <summary>
		/// Every property change redraws the whole tile by starting a new coroutine, so several
		/// quick changes can leave display routines running at the same time.
		/// </summary>
		protected override void RefreshProperty(string key)
		{
			RefreshView();
		}
	}
}
