/*
 * Close popup whose okay button closes it. The listener is added when the intro starts and removed
 * when the outro starts, and is skipped when no button is assigned.
 */
using DG.Tweening;
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
	public class FtuePlaceMivilinPopup : ClosePopup
	{
		[SerializeField] Button m_okayButton;

		protected override void OnIntroStart()
		{
			base.OnIntroStart();

			if (m_okayButton)
			{
				m_okayButton.onClick.AddListener(OnCloseClicked);
			}
			
		}

		protected override void OnOutroStart()
		{
			base.OnOutroStart();
			if(m_okayButton)
				m_okayButton.onClick.RemoveListener(OnCloseClicked);
		}

	}
}
