using System;
using UnityEngine;

namespace QuameVio.Lannodex
{
    /// <summary>
    /// One placed npc: its position on the placemat of the location with id location.
    /// </summary>
    [Serializable]
    public class NpcPlacematData
    {
        public string npcId;
        public bool giveCoins;
        public Vector2 position;
        public string location;

        public NpcPlacematData(string npcId, bool giveCoins, Vector2 position, string location)
        {
            this.npcId = npcId;
            this.giveCoins = giveCoins;
            this.position = position;
            this.location = location;
        }
    }
}
