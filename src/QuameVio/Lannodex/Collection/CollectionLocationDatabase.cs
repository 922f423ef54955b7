/*
 * Holds the static list of collection locations as a ScriptableObject singleton and answers
 * ordering questions about it. The first read of Instance loads the asset from Resources. When
 * DownloadManager has a local copy of the file named by m_cdnFilename, that JSON then overwrites
 * the asset's serialized fields. GetNextLocation cycles through the locations the player has
 * unlocked, judged by IsUnlocked against the highest completed level, while GetPrevLocation steps
 * back through the full list. GetLocationData returns a single entry and GetAllLocations a copy of
 * the array.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace QuameVio.Lannodex.Collection
{
    /// <summary>
    /// This class contains all the information of a Collection game Location, but it's all static data.
    /// Everything that can be changed over the course of the game is stored in the LannodexPlayerData class.
    /// It represents a singleton loaded from Resources and, when available, overwritten with the latest downloaded json.
    /// There should only ever be one of these instances during run time.
    /// </summary>
    public class CollectionLocationDatabase : ScriptableObject
    {

        [SerializeField]
        private CollectionLocationData[] m_locations;
        /// <summary>
        /// Cached after the first successful load; because it is set only while null, a failed
        /// Resources load is retried on every access.
        /// </summary>
        private static CollectionLocationDatabase instance;
        [SerializeField]
        private string m_cdnFilename = "CollectionLocationDatabase.json";

        private CollectionLocationDatabase()
        {
        }
        public static CollectionLocationDatabase Instance
        {
            get
            {
                if (instance == null)
                {
                    // Looks for an asset named CollectionLocationDatabase directly under a
                    // Resources folder; a null result is logged and returned as is.
                    instance = Resources.Load<CollectionLocationDatabase>("CollectionLocationDatabase");
                    if (instance == null)
                    {
                        LogIt.Error("CollectionLocationDatabase", "Unable to load CollectionLocationDatabase from Resources.");
                    }
                    else
                    {
                        // Runs while instance is already set, so Instance returns the cached
                        // object here and does not recurse.
                        string json = Instance.GetLatestJson();
                        if (!string.IsNullOrEmpty(json))
                        {
                            Instance.LoadJson(json);
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Returns the downloaded JSON text, or null when no file name is set or DownloadManager
        /// has no local path; exceptions from File.ReadAllText propagate to the Instance getter.
        /// </summary>
        private string GetLatestJson()
        {
            if (string.IsNullOrEmpty(m_cdnFilename))
            {
                LogIt.Error(this, "Cannot GetLatestJson of a null or empty filename");
                return null;
            }
            string localPath = QuameVio.ServerService.DownloadManager.Instance.GetLocalPath(m_cdnFilename);
            if (string.IsNullOrEmpty(localPath))
            {
                LogIt.Warn(this, "DownloadManager does not have a local path for m_cdnFilename " + m_cdnFilename);
                return null;
            }
            return File.ReadAllText(localPath);
        }

        public void LoadJson(string json)
        {
            // FromJsonOverwrite replaces only the fields present in the JSON, so a file without
            // m_locations keeps the array from the asset.
            JsonUtility.FromJsonOverwrite(json, this);
        }

        public string ToJson()
        {
            // JsonUtility writes the serialized fields m_locations and m_cdnFilename, giving text
            // LoadJson can read back; the static instance is not included.
            return JsonUtility.ToJson(this);
        }

        /// <summary>
        /// Helper function to determine what the next location should be after this one
        /// </summary>
        public string GetNextLocation(string currentLocation, LannodexPlayerData pData)
        {
            if(m_locations == null || m_locations.Length <= 0)
            {
                LogIt.Error(this, "Missing m_locations");
                return null;
            }
            // Keeps asset order, so the next location is the next unlocked entry in m_locations,
            // with locked ones skipped.
            List<CollectionLocationData> orderedUnlockedLocations = new List<CollectionLocationData>();
            for(int iter = 0; iter < m_locations.Length; ++iter)
            {
                if(IsUnlocked(m_locations[iter], pData))
                {
                    orderedUnlockedLocations.Add(m_locations[iter]);
                }
            }
            for(int curIter = 0; curIter < orderedUnlockedLocations.Count; ++curIter)
            {
                CollectionLocationData curLoc = orderedUnlockedLocations[curIter];
                if(curLoc.Id == currentLocation)
                {
                    // The last unlocked location wraps round to the first. For example, suppose A,
                    // B and C require levels 1, 2 and 5, and highestLevelCompletedIndex is 2. Only
                    // A and B are unlocked, so B gives A and A gives B. C is locked, so it falls
                    // through to the error below and also gives A.
                    if(curIter + 1 < orderedUnlockedLocations.Count)
                    {
                        CollectionLocationData nextLoc = orderedUnlockedLocations[curIter + 1];
                        return nextLoc.Id;
                    }
                    else
                    {
                        CollectionLocationData firstLoc = orderedUnlockedLocations[0];
                        return firstLoc.Id;
                    }
                }
            }
            LogIt.Error(this, "Unable to find location following " + currentLocation);
            if(orderedUnlockedLocations.Count > 0)
            {
                return orderedUnlockedLocations[0].Id;
            }
            // Reached only when nothing is unlocked, for instance when pData is null; the first
            // location in the asset is returned whatever its lock state.
            return m_locations[0].Id;
        }


        public static bool IsUnlocked(CollectionLocationData location, LannodexPlayerData pData)
        {
            if (pData == null)
            {
                LogIt.Error("CollectionLocationDatabase", "unable to find player data");
                return false;
            }
            // Adding one counts the level after the highest completed one as reached: index 2
            // gives 3, unlocking every location whose RequiredLevelNumber is 3 or less.
            int latestUnlockedLevel = pData.highestLevelCompletedIndex + 1;
            return latestUnlockedLevel >= location.RequiredLevelNumber;
        }

        public string GetPrevLocation(string currentLocation)
        {
            string prevLocation = string.Empty;
            int currentLocationIndex = 0;
            for (int iter = 0; iter < m_locations.Length; ++iter)
            {
                if (m_locations[iter].Id == currentLocation)
                {
                    currentLocationIndex = iter;
                    break;
                }
            }

            // An unknown id leaves the index at 0, so both the first location and an id not in the
            // list return the empty string.
            if (currentLocationIndex > 0)
            {
                return m_locations.ElementAt(currentLocationIndex - 1).Id;
            }

            return prevLocation;
        }

        public CollectionLocationData? GetLocationData(string locationId)
        {
            if(string.IsNullOrEmpty(locationId))
            {
                LogIt.Error(this, "Cannot find LocationData for a null or empty locationId");
                return null;
            }
            for(int locationIter = 0; locationIter < m_locations.Length; locationIter++)
            {
                if(m_locations[locationIter].Id == locationId)
                {
                    return m_locations[locationIter];
                }
            }
            LogIt.Error(this, "Cannot find LocationData for locationId " + locationId);
            return null;
        }

        /// <summary>
        /// Returns a new array so callers can reorder or replace entries without affecting
        /// m_locations; an empty source gives an empty array.
        /// </summary>
        public CollectionLocationData[] GetAllLocations()
        {
            if(m_locations == null)
            {
                LogIt.Error(this, "null m_locations");
                return null;
            }
            CollectionLocationData[] locationCopy = new CollectionLocationData[m_locations.Length];
            if(m_locations.Length > 0)
                m_locations.CopyTo(locationCopy, 0);
            return locationCopy;
        }
    }
}
