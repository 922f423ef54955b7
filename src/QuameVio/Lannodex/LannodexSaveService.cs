/*
 * Holds the single save object, which is serialized as JSON together with its userId and player
 * data. The Instance getter compares paths on each access and reloads from disk whenever
 * Application.persistentDataPath differs from the path the instance was loaded from. Load reads
 * the file when it exists and starts fresh when parsing fails. FillDefaults then repairs null
 * lists, the placemat and the booster inventory, creates a missing user id and picks a first
 * location.
 */
using System;
using System.Collections.Generic;
using System.IO;
using QuameVio.Lannodex.Collection;
using UnityEngine;

namespace QuameVio.Lannodex
{
    /// <summary>
    /// The player's save, save.json in Application.persistentDataPath. It is loaded on first use
    /// and again whenever that path changes; Save() writes it.
    /// </summary>
    [Serializable]
    public class LannodexSaveService
    {
        private const string SaveFilename = "save.json";

        private static LannodexSaveService instance;

        public string userId;
        public LannodexPlayerData playerData;

        /// <summary>
        /// Not serialized, so it never enters save.json; it records the path this instance was
        /// loaded from.
        /// </summary>
        [NonSerialized]
        private string m_dataPath;

        public static LannodexSaveService Instance
        {
            get
            {
                string dataPath = Application.persistentDataPath;
                if (instance == null || instance.m_dataPath != dataPath)
                {
                    instance = Load(dataPath);
                }
                return instance;
            }
        }

        public void Save()
        {
            // An instance loaded with an empty path has nothing to write to, so Save only logs.
            if (string.IsNullOrEmpty(m_dataPath))
            {
                LogIt.Error(this, "No persistentDataPath to save to");
                return;
            }
            // The folder is created first so a fresh install can write; an existing directory is
            // left as it is.
            Directory.CreateDirectory(m_dataPath);
            File.WriteAllText(Path.Combine(m_dataPath, SaveFilename), JsonUtility.ToJson(this));
        }

        private static LannodexSaveService Load(string dataPath)
        {
            LannodexSaveService service = new LannodexSaveService();
            service.m_dataPath = dataPath;

            string savePath = string.IsNullOrEmpty(dataPath) ? null : Path.Combine(dataPath, SaveFilename);
            if (savePath != null && File.Exists(savePath))
            {
                try
                {
                    JsonUtility.FromJsonOverwrite(File.ReadAllText(savePath), service);
                }
                catch (Exception e)
                {
                    LogIt.Error("LannodexSaveService", "Unreadable save " + savePath + ", starting anew: " + e.Message);
                    // A bad file resets both identity and progress to null, so FillDefaults builds
                    // a new id and empty data; the file itself stays on disk until the next Save.
                    service.userId = null;
                    service.playerData = null;
                }
            }

            service.FillDefaults();
            return service;
        }

        private void FillDefaults()
        {
            if (string.IsNullOrEmpty(userId))
            {
                userId = Guid.NewGuid().ToString();
            }
            if (playerData == null)
            {
                playerData = new LannodexPlayerData();
            }
            if (playerData.unlockedNPCs == null)
            {
                playerData.unlockedNPCs = new List<string>();
            }
            if (playerData.lannodexSeenInventory == null)
            {
                playerData.lannodexSeenInventory = new List<string>();
            }
            if (playerData.decorationsSeenInventory == null)
            {
                playerData.decorationsSeenInventory = new List<string>();
            }
            if (playerData.locationsSeenInventory == null)
            {
                playerData.locationsSeenInventory = new List<string>();
            }
            if (playerData.placematPositions == null)
            {
                playerData.placematPositions = new PlacematModel();
            }
            if (playerData.placematPositions.npcs == null)
            {
                // An empty array, not null, so loops over npcs, such as those in
                // PlacematPresenter, need no null check.
                playerData.placematPositions.npcs = new NpcPlacematData[0];
            }
            if (playerData.boosterInventory == null)
            {
                playerData.boosterInventory = new BoosterInventory();
            }
            if (string.IsNullOrEmpty(playerData.CurrentCollectionLocationId))
            {
                // Stays null when there is no location database or it holds no locations.
                playerData.CurrentCollectionLocationId = GetFirstLocationId();
            }
        }

        private static string GetFirstLocationId()
        {
            CollectionLocationDatabase locationDatabase = CollectionLocationDatabase.Instance;
            if (locationDatabase == null)
            {
                return null;
            }
            CollectionLocationData[] locations = locationDatabase.GetAllLocations();
            if (locations == null || locations.Length == 0)
            {
                return null;
            }
            // The first entry returned by the database counts as the starting location.
            return locations[0].Id;
        }
    }
}
