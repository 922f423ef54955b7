/*
 * Looks up character and decoration entries by id with a linear scan in Find, which the lookup
 * methods share; a null array, a null entry or an empty id simply finds nothing.
 * GetCollectedNpcIds instead walks the whole array to list the entries unlocked by level.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.Lannodex
{
    /// <summary>
    /// Every character and decoration, loaded from Resources/MivilinDatabase.json.
    /// </summary>
    public class MivilinDatabase : ScriptableObject
    {
        public MivilinData[] mivilins;

        public bool TryGetData(string mivilinId, out MivilinData data)
        {
            data = Find(mivilinId);
            return data != null;
        }

        public bool NpcExists(string mivilinId)
        {
            return Find(mivilinId) != null;
        }

        /// <summary>
        /// The ids unlocked by playing up to levelNumber: those whose unlock level is between 1
        /// and levelNumber.
        /// </summary>
        public List<string> GetCollectedNpcIds(int levelNumber, string unused)
        {
            List<string> ids = new List<string>();
            if (mivilins == null)
            {
                return ids;
            }
            for (int i = 0; i < mivilins.Length; i++)
            {
                int unlockLevel = mivilins[i].unlockLevelNumber;
                // Entries with unlock level 0 are skipped: for levelNumber 3, levels 1, 2 and 3
                // are included, while 0 and 4 are not.
                if (unlockLevel >= 1 && unlockLevel <= levelNumber)
                {
                    ids.Add(mivilins[i].mivilinId);
                }
            }
            return ids;
        }

        public NpcType GetNpcType(string mivilinId)
        {
            MivilinData data = Find(mivilinId);
            if (data == null)
            {
                // A missing id is logged and reported as NONE rather than failing.
                LogIt.Error(this, "No data for npc " + mivilinId);
                return NpcType.NONE;
            }
            return data.npcType;
        }

        public CollectionNpcAnimationData? GetAnimData(string mivilinId)
        {
            MivilinData data = Find(mivilinId);
            if (data == null)
            {
                return null;
            }
            // animData is wrapped in the nullable result, so a null return means only that the id
            // was not found.
            return data.animData;
        }

        private MivilinData Find(string mivilinId)
        {
            if (mivilins == null || string.IsNullOrEmpty(mivilinId))
            {
                return null;
            }
            for (int i = 0; i < mivilins.Length; i++)
            {
                // Returns the first match, so a duplicate id later in the array is never reached.
                if (mivilins[i] != null && mivilins[i].mivilinId == mivilinId)
                {
                    return mivilins[i];
                }
            }
            return null;
        }
    }
}
