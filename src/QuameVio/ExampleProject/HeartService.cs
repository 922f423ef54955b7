/*
 * Tracks the player's hearts and an unlimited-hearts end time, both read and written through
 * LannodexSaveService's player data, and saves each change at once. The end time is stored as
 * ticks of Now. Whether unlimited hearts are active, and how long they have left, both come from
 * comparing that stored value with Now. The same file declares the heart interface and the
 * sent/received enum.
 */
using System;
using QuameVio.Lannodex;
using UnityEngine;

namespace QuameVio.Lannodex
{
    public interface IHeartService
    {
        int heartsRemaining { get; }
        int maxHearts { get; }
        void AddHeart();
    }

    public enum LifeEffector
    {
        RECEIVED,
        SENT
    }
}

namespace QuameVio.ExampleProject
{
    /// <summary>
    /// Hearts and unlimited hearts, both kept in the save. Time is the engine's clock since start, never the wall clock.
    /// </summary>
    public class HeartService : IHeartService
    {
        static HeartService instance;

        public static HeartService Instance
        {
            get { return instance ?? (instance = new HeartService()); }
        }

        static DateTime Now
        {
            // Ticks count up from DateTime.MinValue by the seconds since launch; for example, 90 s
            // after start is 900,000,000 ticks.
            get { return DateTime.MinValue.AddSeconds(Time.realtimeSinceStartup); }
        }

        LannodexPlayerData PlayerData
        {
            get { return LannodexSaveService.Instance.playerData; }
        }

        public int heartsRemaining
        {
            get { return PlayerData.hearts; }
        }

        public int maxHearts
        {
            get { return 5; }
        }

        public bool unlimitedHeartsActive
        {
            get { return PlayerData.unlimitedHeartsEnd > Now.Ticks; }
        }

        public TimeSpan? unlimitedHeartsTimeLeft
        {
            get
            {
                if (!unlimitedHeartsActive)
                {
                    return null;
                }

                return new TimeSpan(PlayerData.unlimitedHeartsEnd - Now.Ticks);
            }
        }

        public void AddHeart()
        {
            // At 5 hearts nothing changes and nothing is saved.
            if (PlayerData.hearts < maxHearts)
            {
                PlayerData.hearts++;
                LannodexSaveService.Instance.Save();
            }
        }

        public void AddUnlimitedHours(int hours)
        {
            AddUnlimitedMinutes(hours * 60);
        }

        public void AddUnlimitedMinutes(int minutes)
        {
            // Time is added to whichever is later, the current end or now. With 30 minutes left,
            // adding 60 gives 90 minutes; after expiry the new time counts from now.
            long start = Math.Max(PlayerData.unlimitedHeartsEnd, Now.Ticks);
            PlayerData.unlimitedHeartsEnd = start + TimeSpan.FromMinutes(minutes).Ticks;
            LannodexSaveService.Instance.Save();
        }
    }
}
