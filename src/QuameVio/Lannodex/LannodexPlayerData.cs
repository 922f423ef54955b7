using System;
using System.Collections.Generic;

namespace QuameVio.Lannodex
{
    /// <summary>
    /// Everything the player's progress holds; saved by LannodexSaveService.
    /// </summary>
    [Serializable]
    public class LannodexPlayerData
    {
        public int highestLevelCompletedIndex;
        public List<string> unlockedNPCs = new List<string>();
        public List<string> lannodexSeenInventory = new List<string>();
        public List<string> decorationsSeenInventory = new List<string>();
        public List<string> locationsSeenInventory = new List<string>();
        public string CurrentCollectionLocationId;
        public PlacematModel placematPositions = new PlacematModel();
        public BoosterInventory boosterInventory = new BoosterInventory();
        public int coins;
        public int hearts = 5;
        /// <summary>
        /// The simulated time, in ticks, when unlimited hearts end; 0 when there are none.
        /// </summary>
        public long unlimitedHeartsEnd;
        public bool earnedFacebookIncent;
        public string missionShownId;
        public int lastVisitLevelIndex;
    }
}
