/*
 * Close popup that makes its okay button close it for as long as it is shown. The button is hooked
 * at intro start and unhooked at outro start, and both steps are skipped when none is set.
 */
using DG.Tweening;
using QuameVio.BubbleShooter;
using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Lannodex
{
	public class FtueStoreMivilinPopUp : ClosePopup
	{
		[SerializeField] Button m_okayButton;

		protected override void OnIntroStart()
		{
			base.OnIntroStart();

			if (m_okayButton)
				m_okayButton.onClick.AddListener(OnCloseClicked);
		}

		protected override void OnOutroStart()
		{
			base.OnOutroStart();
			if (m_okayButton)
				m_okayButton.onClick.RemoveListener(OnCloseClicked);
		}

	}

}
