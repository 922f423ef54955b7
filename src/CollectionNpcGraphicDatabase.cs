/*
 * Finds an NPC's graphic entry by exact npcId match, returning a copy of the first match, or null
 * when the array is unset or nothing matches.
 */
using UnityEngine;
public class CollectionNpcGraphicDatabase : ScriptableObject
{
    public CollectionNpcGraphicData[] npcGraphicData;

    public CollectionNpcGraphicData? GetGraphicData(string npcId)
    {
        if (npcGraphicData == null)
        {
            return null;
        }
        for(int iter = 0; iter < npcGraphicData.Length; ++iter)
        {
            if(npcGraphicData[iter].npcId == npcId)
            {
                return npcGraphicData[iter];
            }
        }
        return null;
    }
}
