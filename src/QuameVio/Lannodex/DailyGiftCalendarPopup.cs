/*
 * Shows the daily gift calendar. Setting dailyGiftDay reveals the images of every day up to the
 * current one in the seven-day cycle, pops in the current day's image, and chooses which day-seven
 * gift appears. isProjectorUnlocked has to be set before dailyGiftDay, because only the setter
 * reads it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG;
using DG.Tweening;
using QuameVio.Frameworks.Localization;
using QuameVio.BubbleShooter;
using QuameVio.Lannodex;

namespace QuameVio.Lannodex
{
	public class DailyGiftCalendarPopup : ClosePopup
	{
		[SerializeField]
		public Image[] m_dayOneImages;
		[SerializeField]
		public Image[] m_dayTwoImages;
		[SerializeField]
		public Image[] m_dayThreeImages;
		[SerializeField]
		public Image[] m_dayFourImages;
		[SerializeField]
		public Image[] m_dayFiveImages;
		[SerializeField]
		public Image[] m_daySixImages;
		[SerializeField]
		public Image[] m_daySevenImages;

		[SerializeField]
		private GameObject m_gift7Object;

		[SerializeField]
		private GameObject m_mivilinLilyGift7Object;

		[HideInInspector]
		public bool isProjectorUnlocked;

		private int m_dailyGiftDay;
		
		public int dailyGiftDay
		{
			get { return m_dailyGiftDay; }
			set
			{
				Debug.Log("DailyGiftCalendarPopup got dailyGiftDay " + value);
				m_dailyGiftDay = value;

				// Maps the one-based day into 1..7: 1 gives 1, 7 gives 7, 8 gives 1 and 14 gives
				// 7. C# keeps the sign of the remainder, so 0 gives (-1 % 7) + 1 = 0, which the
				// loops below treat as showing every day.
				int day = (m_dailyGiftDay - 1) % 7 + 1;

				// Each day's images show once that day is reached; day 3, for example, shows the
				// first three groups and hides days four to seven.
				for (int i = 0; i < m_dayOneImages.Length; i++)
				{
                    m_dayOneImages[i].gameObject.SetActive(day >= 1 || day == 0 ); // 0 for the server when it's day 8
				}
				for (int i = 0; i < m_dayTwoImages.Length; i++)
				{
                    m_dayTwoImages[i].gameObject.SetActive(day >= 2 || day == 0);
				}
				for (int i = 0; i < m_dayThreeImages.Length; i++)
				{
                    m_dayThreeImages[i].gameObject.SetActive(day >= 3 || day == 0);
				}
				for (int i = 0; i < m_dayFourImages.Length; i++)
				{
                    m_dayFourImages[i].gameObject.SetActive(day >= 4 || day == 0);
				}
				for (int i = 0; i < m_dayFiveImages.Length; i++)
				{
                    m_dayFiveImages[i].gameObject.SetActive(day >= 5 || day == 0);
				}
				for (int i = 0; i < m_daySixImages.Length; i++)
				{
                    m_daySixImages[i].gameObject.SetActive(day >= 6 || day == 0);
				}
				for (int i = 0; i < m_daySevenImages.Length; i++)
				{
                    m_daySevenImages[i].gameObject.SetActive(day >= 7 || day == 0);
				}

				//Scale The current day
				if(day == 1)
				{
					// Element 1 of the current day's array shrinks to zero and grows back to full
					// size over 0.5 s after a 0.5 s delay, so each array needs at least two
					// images; day 0 gets no animation.
					m_dayOneImages[1].transform.localScale = Vector3.zero;
					m_dayOneImages[1].transform.DOScale (1f, 0.5f).SetDelay (0.5f);
				}
				else if(day == 2)
				{
					m_dayTwoImages[1].transform.localScale = Vector3.zero;
					m_dayTwoImages[1].transform.DOScale (1f, 0.5f).SetDelay (0.5f);
				}
				else if(day == 3)
				{
					m_dayThreeImages[1].transform.localScale = Vector3.zero;
					m_dayThreeImages[1].transform.DOScale (1f, 0.5f).SetDelay (0.5f);
				}
				else if(day == 4)
				{
					m_dayFourImages[1].transform.localScale = Vector3.zero;
					m_dayFourImages[1].transform.DOScale (1f, 0.5f).SetDelay (0.5f);
				}
				else if(day == 5)
				{
					m_dayFiveImages[1].transform.localScale = Vector3.zero;
					m_dayFiveImages[1].transform.DOScale (1f, 0.5f).SetDelay (0.5f);
				}
				else if(day == 6)
				{
					m_daySixImages[1].transform.localScale = Vector3.zero;
					m_daySixImages[1].transform.DOScale (1f, 0.5f).SetDelay (0.5f);
				}
				else if(day == 7)
				{
					m_daySevenImages[1].transform.localScale = Vector3.zero;
					m_daySevenImages[1].transform.DOScale (1f, 0.5f).SetDelay (0.5f);
				}

				// With the projector unlocked, the regular day-seven gift shows; otherwise the
				// other day-seven object shows in its place.
				if (isProjectorUnlocked)
				{
					m_mivilinLilyGift7Object.SetActive(false);
					m_gift7Object.SetActive(true);
				}
				else
				{
					m_mivilinLilyGift7Object.SetActive(true);
					m_gift7Object.SetActive(false);
				}
			}
		}
	}
}
