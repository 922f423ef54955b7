/*
 * Wraps four booster buttons behind toggle and quantity properties that read and write each
 * button's state directly. UpdateInventoryCount copies stock counts from playerData into the
 * buttons and sets each button's lock from the booster database; it does nothing until playerData
 * is assigned. While the component is enabled, button clicks are passed on as the matching public
 * request events, and the actual toggling is left to subscribers. RememberToggles records which
 * boosters are on, and ConsumeRememberedToggles later switches those back on once.
 */
using System;
using QuameVio.BubbleShooter;
using UnityEngine;

namespace QuameVio.Lannodex
{
	public class LevelInfoBoosterHud : MonoBehaviour
	{
		[SerializeField]
		private BoosterDatabase m_boosterDatabase;

		[SerializeField]
		private BoosterButton m_aimlineButton;

		[SerializeField]
		private BoosterButton m_queueExtendButton;

		[SerializeField]
		private BoosterButton m_superFillButton;

		[SerializeField]
		private BoosterButton m_moreBubblesButton;

		/// <summary>
		/// Written by RememberToggles and cleared one by one as ConsumeRememberedToggles reapplies
		/// them.
		/// </summary>
		private bool m_rememberSuperFill;

		private bool m_rememberQueueExtend;

		private bool m_rememberAimline;

		private bool m_rememberMoreBubbles;

		public event Action AimlineToggleRequested;

		internal void UpdateInventoryCount()
		{
			if (playerData == null)
			{
				return;
			}
			aimlineInvCount = playerData.boosterInventory.GetQuantity(BoosterType.Aimline);
			moreBubblesInvCount = playerData.boosterInventory.GetQuantity(BoosterType.MoreBubbles);
			queueExtendInvCount = playerData.boosterInventory.GetQuantity(BoosterType.QueueExtend);
			superFillInvCount = playerData.boosterInventory.GetQuantity(BoosterType.SuperFill);
			// Locks are checked against the level after the highest one completed: with
			// highestLevelCompletedIndex 4, the check uses level 5.
			int levelNumber = playerData.highestLevelCompletedIndex + 1;
			// On a level configured as a minimap level, 9999 replaces that number for every lock
			// check.
			bool isMiniMapLevel = BaseGameInitializer.GetLevelConfiguration("isMiniMapLevel", false);
			if (isMiniMapLevel)
			{
				levelNumber = 9999;
			}
			m_aimlineButton.isLocked = m_boosterDatabase.BoosterIsLocked(BoosterType.Aimline, levelNumber);
			m_moreBubblesButton.isLocked = m_boosterDatabase.BoosterIsLocked(BoosterType.MoreBubbles, levelNumber);
			m_queueExtendButton.isLocked = m_boosterDatabase.BoosterIsLocked(BoosterType.QueueExtend, levelNumber);
			m_superFillButton.isLocked = m_boosterDatabase.BoosterIsLocked(BoosterType.SuperFill, levelNumber);
		}

		public void RememberToggles()
		{
			m_rememberAimline = aimlineIsOn;
			m_rememberMoreBubbles = moreBubblesIsOn;
			m_rememberQueueExtend = queueExtenderIsOn;
			m_rememberSuperFill = superFillIsOn;
		}

		/// <summary>
		/// Only turns boosters on: a false flag leaves the current toggle as it is. Each flag is
		/// cleared after use, so a second call without a new RememberToggles changes nothing.
		/// </summary>
		public void ConsumeRememberedToggles()
		{
			if (m_rememberAimline)
			{
				m_rememberAimline = false;
				aimlineIsOn = true;
			}
			if (m_rememberMoreBubbles)
			{
				m_rememberMoreBubbles = false;
				moreBubblesIsOn = true;
			}
			if (m_rememberQueueExtend)
			{
				m_rememberQueueExtend = false;
				queueExtenderIsOn = true;
			}
			if (m_rememberSuperFill)
			{
				m_rememberSuperFill = false;
				superFillIsOn = true;
			}
		}

		public event Action QueueExtendToggleRequested;

		public event Action SuperFillToggleRequested;

		public event Action MoreBubblesRequested;

		public bool superFillIsOn
		{
			get
			{
				return m_superFillButton.isBoosterActive;
			}
			set
			{
				m_superFillButton.isBoosterActive = value;
			}
		}

		public bool queueExtenderIsOn
		{
			get
			{
				return m_queueExtendButton.isBoosterActive;
			}
			set
			{
				m_queueExtendButton.isBoosterActive = value;
			}
		}

		public bool aimlineIsOn
		{
			get
			{
				return m_aimlineButton.isBoosterActive;
			}
			set
			{
				m_aimlineButton.isBoosterActive = value;
			}
		}

		public bool moreBubblesIsOn
		{
			get
			{
				return m_moreBubblesButton.isBoosterActive;
			}
			set
			{
				m_moreBubblesButton.isBoosterActive = value;
			}
		}

		public int aimlineInvCount
		{
			get
			{
				return m_aimlineButton.quantity;
			}
			set
			{
				m_aimlineButton.quantity = value;
			}
		}

		public int queueExtendInvCount
		{
			get
			{
				return m_queueExtendButton.quantity;
			}
			set
			{
				m_queueExtendButton.quantity = value;
			}
		}

		public int superFillInvCount
		{
			get
			{
				return m_superFillButton.quantity;
			}
			set
			{
				m_superFillButton.quantity = value;
			}
		}

		public int moreBubblesInvCount
		{
			get
			{
				return m_moreBubblesButton.quantity;
			}
			set
			{
				m_moreBubblesButton.quantity = value;
			}
		}

		/// <summary>
		/// Must be set before UpdateInventoryCount has any effect; this component never loads it.
		/// </summary>
		public LannodexPlayerData playerData { get; set; }

		/// <summary>
		/// Each EnforceActive method passes straight through to its button, and BoosterButton
		/// decides what enforcing does.
		/// </summary>
		public void EnforceActiveAimline()
		{
			m_aimlineButton.EnforceActive();
		}

		public void EnforceActiveQueueExtend()
		{
			m_queueExtendButton.EnforceActive();
		}

		public void EnforceActiveSuperFill()
		{
			m_superFillButton.EnforceActive();
		}

		public void EnforceActiveMoreBubbles()
		{
			m_moreBubblesButton.EnforceActive();
		}

		/// <summary>
		/// Subscriptions are added here and removed in OnDisable, so a disabled HUD raises no
		/// request events and re-enabling does not subscribe a second time.
		/// </summary>
		private void OnEnable()
		{
			m_aimlineButton.Clicked += HandleAimlineTapped;
			m_queueExtendButton.Clicked += HandleQueueExtendTapped;
			m_superFillButton.Clicked += HandleSuperFillTapped;
			m_moreBubblesButton.Clicked += HandleMoreBubblesTapped;
		}

		private void OnDisable()
		{
			m_aimlineButton.Clicked -= HandleAimlineTapped;
			m_queueExtendButton.Clicked -= HandleQueueExtendTapped;
			m_superFillButton.Clicked -= HandleSuperFillTapped;
			m_moreBubblesButton.Clicked -= HandleMoreBubblesTapped;
		}

		/// <summary>
		/// Each handler raises its event only if something has subscribed; with no subscriber, a
		/// tap is ignored.
		/// </summary>
		private void HandleAimlineTapped()
		{
			if (this.AimlineToggleRequested != null)
			{
				this.AimlineToggleRequested();
			}
		}

		private void HandleQueueExtendTapped()
		{
			if (this.QueueExtendToggleRequested != null)
			{
				this.QueueExtendToggleRequested();
			}
		}

		private void HandleSuperFillTapped()
		{
			if (this.SuperFillToggleRequested != null)
			{
				this.SuperFillToggleRequested();
			}
		}

		private void HandleMoreBubblesTapped()
		{
			if (this.MoreBubblesRequested != null)
			{
				this.MoreBubblesRequested();
			}
		}
	}
}
