/*
 * Shows a daily gift reward. A caller passes the box type and reward through UpdatePopupData. When
 * the intro animation ends, the popup sets the animator to that box, shows the reward icon or an
 * NPC animation, and offers the open button. Opening raises OpenEvent, plays the sound and swaps
 * in the confirm button. Confirming raises UnlockNPCEvent if an NPC animation was loaded, and
 * CloseEvent otherwise. UpdatePopupData has to run before the intro ends, because OnIntroEnd and
 * ShowGift read the stored box type and reward.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using QuameVio.Frameworks.Localization;
using QuameVio.Lannodex;

namespace QuameVio.Lannodex
{
	public class DailyGiftAwardPopup : QuameVio.BubbleShooter.AnimatorPopup
	{
		#region Events
		/// <summary>
		/// This event, CancelEvent and OpenEvent each expect a single listener: a second add logs
		/// an error but is still subscribed, so both listeners run.
		/// </summary>
		public event Action CloseEvent
		{
			add
			{
				if (m_closeEvent != null) LogIt.Error(this, "Adding another listener to PurchaseFailed");
				m_closeEvent += value;
			}
			remove
			{
				m_closeEvent -= value;
			}
		}
		private event Action m_closeEvent;

		public event Action CancelEvent
		{
			add
			{
				if (m_cancelEvent != null) LogIt.Error(this, "Adding another listener to PurchaseFailed");
				m_cancelEvent += value;
			}
			remove
			{
				m_cancelEvent -= value;
			}
		}
		private event Action m_cancelEvent;
	

		public event Action OpenEvent
		{
			add
			{
				if (m_openEvent != null) LogIt.Error(this, "Adding another listener to PurchaseFailed");
				m_openEvent += value;
			}
			remove
			{
				m_openEvent -= value;
			}
		}
		private event Action m_openEvent;

		/// <summary>
		/// ClearListeners does not reset this event, so its subscribers stay attached.
		/// </summary>
		public event Action<string,CollectNpcAnimController> UnlockNPCEvent;
		#endregion

		/// <summary>
		/// Logs a warning if any of the three single-listener events still has a subscriber, then
		/// drops them all before the base class clears its own.
		/// </summary>
		public override void ClearListeners()
		{
			if (m_openEvent != null || m_cancelEvent != null || m_closeEvent != null) LogIt.Warn(this, "Listeners still exist on ClearListeners");
			m_closeEvent = null;
			m_openEvent = null;
			m_cancelEvent = null;
			base.ClearListeners();
		}
		#region Inspector Linking
		[SerializeField]
		private Animator m_rewardAnimator;
		[SerializeField]
		private Button m_confirmButton;
		[SerializeField]
		private Button m_openButton;
		[SerializeField]
		private Image m_giftImage;
		[SerializeField]
		private AudioClip m_sfxGiftOpen;
		[SerializeField]
		private Text m_boosterQuantityText;
		[SerializeField]
		private IconDatabase m_iconDatabase;
		[SerializeField]
		private MivilinDatabase m_mivilinDatabase;

		#endregion

		/// <summary>
		/// World position of the gift image, which is also the parent of any loaded NPC animation.
		/// </summary>
		public Vector3 GiftPosition { get { return m_giftImage.transform.position; } }

		/// <summary>
		/// Day in the seven-day cycle, from 1 to 7, set only when UpdatePopupData receives a day.
		/// </summary>
		private int giftStreak = 0;
		private CollectionNpcAnimationLoader animLoader;
		private CollectNpcAnimController m_animInstance;
		/// <summary>
		/// Set as soon as an NPC load starts, before the animation exists, and passed with the
		/// instance to UnlockNPCEvent on confirm.
		/// </summary>
		private string unlockedNpcId = string.Empty;


		private PrizeBoxType m_boxType;
        private RewardData m_boosterGift;
        private const string hoursKey = "HoursAbbreviation";
        

		#region Base methods
		private void Start()
		{
			// Created here, so if ShowGift ran before Start, the NPC load would find no loader,
			// log an error and stop.
			animLoader = new CollectionNpcAnimationLoader(this);
		}

		public void UpdatePopupData(PrizeBoxType boxType, RewardData rewardData, int? dailyGiftDay)
		{
			this.m_boxType = boxType;
            this.m_boosterGift = rewardData;

			// Without a day value, the streak keeps its earlier number and no analytics event is
			// sent.
			if (dailyGiftDay.HasValue)
			{
				// Maps the zero-based day into 1..7: day 0 gives 1, day 6 gives 7, and day 7 wraps
				// back to 1.
				giftStreak = (dailyGiftDay.Value % 7) + 1;
				Sony.Analytics.Basic_Event("dailyGiftAwarded_day" + giftStreak);
			}
		}

		protected override void OnIntroEnd()
		{
			base.OnIntroEnd();

			// Removes an NPC animation left from an earlier showing that was not handed off on
			// confirm.
			DestroyCurrentAnim();
			if (m_boxType == PrizeBoxType.Bronze)
			{
				this.m_rewardAnimator.SetInteger("Gift", 1);
			}
			else if (m_boxType == PrizeBoxType.Silver)
			{
				this.m_rewardAnimator.SetInteger("Gift", 2);
			}
			else // default to gold box
			{
				this.m_rewardAnimator.SetInteger("Gift", 3);
			}
			// Reset and Open false return the animator to the closed box before the open button is
			// shown; OnOutroEnd later sets Gift back to 0.
			this.m_rewardAnimator.SetTrigger("Reset");
			this.m_rewardAnimator.SetBool("Open", false);
			ShowGift();
			ShowOpenbutton();
		}

		protected override void OnOutroEnd()
		{
			base.OnOutroEnd();
			this.m_rewardAnimator.SetInteger("Gift", 0);
			this.m_rewardAnimator.SetTrigger("Reset");
			// ShowGift hides the image for NPC rewards, so it is turned back on for the next
			// showing.
			m_giftImage.enabled = true;
		}
        #endregion

		private void ShowGift()
		{
            // Only the first entry of boosters is shown, so the reward must hold at least one.
            if (m_boosterGift.boosters[0].booster == BoosterType.NPCUnlock)
            {
                m_giftImage.enabled = false;
                m_boosterQuantityText.text = string.Empty;
                // The NPC animation loads over several frames while the open button is already
                // active; a confirm before it finishes finds m_animInstance null and raises
                // CloseEvent instead of UnlockNPCEvent.
                StartCoroutine(InstantiateAnimRoutine(m_boosterGift.boosters[0].NPCID));
            }
            else
            {
                string boosterType = m_boosterGift.boosters[0].booster.ToString();

                // The icon is looked up by the enum name of the booster.
                m_giftImage.sprite = m_iconDatabase.GetIcon(boosterType);
                // A count of 1 shows no number: quantity 3 shows "3" and quantity 1 shows nothing.
                string quantityString = m_boosterGift.boosters[0].quantity > 1 ? m_boosterGift.boosters[0].quantity.ToString() : string.Empty;
                // Case-insensitive match on the enum name that always sets a text, even for
                // quantity 1: quantity 2 gives "+2" followed by the localized hours abbreviation.
                if (boosterType.ToLower().Contains("unlimitedhearts"))
                {
                    quantityString = "+" + m_boosterGift.boosters[0].quantity + Localization.GetText(hoursKey);
                }
                m_boosterQuantityText.text = quantityString;

            }
		}




		#region boosterImage
		private void OnEnable()
		{
			// Paired with OnDisable, so each enable adds one listener per button.
			this.m_confirmButton.onClick.AddListener(HandleConfirmButtonClicked);
			this.m_openButton.onClick.AddListener(HandleOpenButtonClicked);
		}

		private void HandleConfirmButtonClicked()
		{
			
			// Uses Unity's bool check on the component, so a destroyed instance counts as absent.
			if (m_animInstance)
			{
				if (UnlockNPCEvent != null) UnlockNPCEvent(unlockedNpcId, m_animInstance);
				// Dropping the reference leaves the instance to the listener, so
				// DestroyCurrentAnim on the next intro does not destroy it; CloseEvent is not
				// raised on this click.
				m_animInstance = null;
			}
			else
			{
				// With no close listener, the click does nothing beyond the log.
				if(m_closeEvent == null)
				{
					LogIt.Error(this, "Closing but no one noticed");
					return;
				}
				m_closeEvent();
			}
		}
		private void OnDisable()
		{
			this.m_confirmButton.onClick.RemoveListener(HandleConfirmButtonClicked);
			this.m_openButton.onClick.RemoveListener(HandleOpenButtonClicked);
		}

		private void HandleOpenButtonClicked()
		{
			// The sound, the open animation, the button swap and the analytics event run whether
			// or not anyone listens.
			if (m_openEvent == null)
			{
				LogIt.Error(this, "Opening but no one listened");
			}
			else
			{
				m_openEvent();
			}
			AudioManager.instance.PlaySoundEffect(m_sfxGiftOpen);
			// OnIntroEnd sets this back to false for the next showing.
			this.m_rewardAnimator.SetBool("Open", true);
			ShowOkayButton();

			Sony.Analytics.Basic_Event("dailyGiftAccepted");

		}

		private void ShowOpenbutton() //The button to open the gift
		{
			m_openButton.gameObject.SetActive(true);
			m_confirmButton.gameObject.SetActive(false);
		}

		private void ShowOkayButton() // The button to confirm after opening the gift
		{
			m_openButton.gameObject.SetActive(false);
			m_confirmButton.gameObject.SetActive(true);
		}

		#endregion

		#region NPCs
		private void DestroyCurrentAnim()
		{
			// Destroys the whole GameObject, not just the component, and clears the field so a
			// later confirm takes the close path.
			if (m_animInstance != null)
			{
				GameObject.Destroy(m_animInstance.gameObject);
				m_animInstance = null;
			}
		}

		private IEnumerator InstantiateAnimRoutine(string npcId)
		{
			if(string.IsNullOrEmpty(npcId))
			{
				LogIt.Error(this, "Cannot InstantiateAnimRoutine a null or empty npcId");
				yield break;
			}
			if (animLoader == null)
			{
				LogIt.Error(this, "Cannot InstantiateAnimRoutine with a null animLoader");
				yield break;
			}
			LogIt.Log("Trying to drop animation : " + npcId);

			// Recorded before the load so that confirm reports this id; it stays set even if the
			// load below fails.
			unlockedNpcId = npcId;

			if (m_giftImage == null)
			{
				LogIt.Error(this, "m_giftImage is not assigned");
			}
			// A missing gift image only logs, and the animation is then created without a parent.
			Transform parent = m_giftImage != null ? m_giftImage.transform : null;
			var npcAnimationData = m_mivilinDatabase.GetAnimData(npcId);
			// The animation data is a nullable value; with no data the routine ends before the
			// analytics calls.
			if(!npcAnimationData.HasValue)
			{
				LogIt.Error(this, "null npcAnimationData");
				yield break;
			}

			var animRequest = animLoader.GetAnimInstanceAsync(npcId, npcAnimationData.Value, parent);
			if (animRequest == null)
			{
				LogIt.Error("MivilinUnlockPopup", "null animRequest");
				yield break;
			}
			
			// The routine resumes here only after the async request has finished.
			yield return animRequest;
			
			m_animInstance = animRequest.anim;

			// Even on failure, the routine still goes on to send the unlock analytics below.
			if (m_animInstance == null || m_animInstance.gameObject == null || m_animInstance.transform == null)
			{
				LogIt.Error(this, "error getting anim instance");
			}
			else
			{
				// Starts at 0.25 and tweens to 20 over half a second with an overshooting ease, an
				// 80-fold growth.
				m_animInstance.transform.localScale = new Vector3 (0.25f, 0.25f, 0.25f);

				// This NPC id sits 40 units below the gift image's origin instead of 110.
				if (npcId == "ProjectorDecor")
				{
					m_animInstance.transform.localPosition = new Vector3(0f, -40f, 0f);
				}
				else
				{
					m_animInstance.transform.localPosition = new Vector3(0f, -110f, 0f);
				}

				m_animInstance.transform.DOScale(20f, 0.5f).SetEase (Ease.OutBack);
				
				m_animInstance.gameObject.SetLayerForChildren(gameObject.layer, false);

				m_animInstance.SetSortingLayer("Foreground");

				// The first SpriteRenderer found among the children is also moved to Foreground; a
				// missing one only logs.
				var childRenderer = m_animInstance.GetComponentInChildren<SpriteRenderer>();
				if(childRenderer == null)
				{
					LogIt.Error(this, "null childRenderer");
				}
				else
				{
					childRenderer.sortingLayerName = "Foreground";
				}
			}
			
			// analytic triggers
			Sony.Analytics.MivilinUnlocked_Event(npcId);
			// The request carries the NPC id under "name" and passes no callback.
			Sony.IAM.Request("iam.mivilinUnlocked", new System.Collections.Generic.Dictionary<string, string>() { { "name", npcId } }, null);

		}

		#endregion


		
	}
}
