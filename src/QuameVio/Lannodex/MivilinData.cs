using System;

namespace QuameVio.Lannodex
{
    /// <summary>
    /// One character or decoration. unlockLevelNumber is 0 when only events or gifts unlock it.
    /// </summary>
    [Serializable]
    public class MivilinData
    {
        public string mivilinId;
        public string nameId;
        public NpcType npcType;
        public MivilinUnlockType mivilinUnlockType;
        public int unlockLevelNumber;
        public bool supressCoins;
        public CollectionNpcAnimationData animData;
    }
}
