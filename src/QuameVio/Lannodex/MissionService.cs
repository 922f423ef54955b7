namespace QuameVio.Lannodex
{
    public static class MaxPlayableLevel
    {
        /// <summary>
        /// The number of levels the game has.
        /// </summary>
        public static int MaxLevelNumber = 20;
    }

    public class MissionInfo
    {
        public string mivilinId;
        public int startLevelNumber;
        public int goalLevelNumber;
    }

    /// <summary>
    /// Main missions are the MISSION-unlock characters in graphic-database order; each one's goal is
    /// its unlock level, and it starts after the previous one's goal.
    /// </summary>
    public class MissionService
    {
        private readonly MivilinDatabase m_mivilinDb;
        private readonly CollectionNpcGraphicDatabase m_graphicDb;

        public MissionService(MivilinDatabase mivilinDatabase, CollectionNpcGraphicDatabase graphicDatabase)
        {
            m_mivilinDb = mivilinDatabase;
            m_graphicDb = graphicDatabase;
        }

        /// <summary>
        /// The first mission whose character is not collected yet; null when none is left.
        /// </summary>
        public MissionInfo GetCurrentMissionInfo()
        {
            return FindMission(null);
        }

        public MissionInfo GetMissionInfo(string mivilinId)
        {
            return string.IsNullOrEmpty(mivilinId) ? null : FindMission(mivilinId);
        }

        private MissionInfo FindMission(string mivilinId)
        {
            if (m_mivilinDb == null || m_graphicDb == null || m_graphicDb.npcGraphicData == null)
            {
                return null;
            }
            LannodexPlayerData playerData = LannodexSaveService.Instance.playerData;
            int startLevel = 1;
            foreach (CollectionNpcGraphicData graphicData in m_graphicDb.npcGraphicData)
            {
                MivilinData data;
                if (!m_mivilinDb.TryGetData(graphicData.npcId, out data) || data.mivilinUnlockType != MivilinUnlockType.MISSION ||
                    data.npcType != NpcType.MIVILIN || data.unlockLevelNumber < 1)
                {
                    continue;
                }
                bool collected = data.unlockLevelNumber <= playerData.highestLevelCompletedIndex + 1 ||
                                 playerData.unlockedNPCs.Contains(data.mivilinId);
                if (mivilinId == null ? !collected : data.mivilinId == mivilinId)
                {
                    return new MissionInfo { mivilinId = data.mivilinId, startLevelNumber = startLevel, goalLevelNumber = data.unlockLevelNumber };
                }
                startLevel = data.unlockLevelNumber + 1;
            }
            return null;
        }
    }
}
