/*
 * Defines reward shapes and the saved booster inventory; Add keeps one entry per type by updating
 * the first match or creating the entry on first use.
 */
using System;
using System.Collections.Generic;

namespace QuameVio.Lannodex
{
    public enum PrizeBoxType
    {
        Bronze,
        Silver,
        Gold
    }

    [Serializable]
    public class BoosterReward
    {
        public BoosterType booster;
        public string NPCID;
        public int quantity;
    }

    [Serializable]
    public class RewardData
    {
        public BoosterReward[] boosters;
    }

    /// <summary>
    /// Boosters the player owns, one count per type, kept in the save.
    /// </summary>
    [Serializable]
    public class BoosterInventory
    {
        public List<BoosterReward> boosters = new List<BoosterReward>();

        public int GetQuantity(BoosterType boosterType)
        {
            // A type that was never added reads as zero.
            var entry = boosters.Find(b => b.booster == boosterType);
            return entry != null ? entry.quantity : 0;
        }

        public void Add(BoosterType boosterType, int amount)
        {
            var entry = boosters.Find(b => b.booster == boosterType);
            if (entry == null)
            {
                entry = new BoosterReward { booster = boosterType };
                boosters.Add(entry);
            }

            // Negative amounts spend boosters, but the count never goes below zero: 2 plus -5
            // stores 0.
            entry.quantity = Math.Max(0, entry.quantity + amount);
        }
    }
}
