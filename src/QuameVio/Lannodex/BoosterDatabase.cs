using System;
using UnityEngine;

namespace QuameVio.Lannodex
{
    /// <summary>
    /// The level number at which each booster unlocks, loaded from Resources/BoosterDatabase.json.
    /// </summary>
    public class BoosterDatabase : ScriptableObject
    {
        [Serializable]
        public struct BoosterUnlock
        {
            public BoosterType booster;
            public int unlockLevelNumber;
        }

        [SerializeField]
        private BoosterUnlock[] m_boosters;

        /// <summary>
        /// A booster is locked below its unlock level; one without an entry is never locked.
        /// </summary>
        public bool BoosterIsLocked(BoosterType boosterType, int levelNumber)
        {
            if (m_boosters != null)
            {
                for (int i = 0; i < m_boosters.Length; i++)
                {
                    if (m_boosters[i].booster == boosterType)
                    {
                        return levelNumber < m_boosters[i].unlockLevelNumber;
                    }
                }
            }
            return false;
        }
    }
}
