/*
 * Animator popup that passes the tutorial data it is given to its serialized initializer; null
 * data leaves the initializer untouched.
 */
using DG.Tweening;
using QuameVio.BubbleShooter;
using UnityEngine;

namespace QuameVio.Lannodex
{
	public class FtueOnePanelPopup : AnimatorPopup
	{
		[SerializeField]
		FtueInitializer m_ftueInitializer;
		private Ftue    m_ftueData;
		public void InitPopup(Ftue ftueData)
		{
			m_ftueData = ftueData;
			if (m_ftueData != null)
			{
				m_ftueInitializer.Initialize(m_ftueData);
			}
		}
	}
}
