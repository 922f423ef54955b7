using System;

namespace QuameVio.Lannodex
{
    /// <summary>
    /// The characters and decorations placed on the placemats of every location, kept in the save.
    /// </summary>
    [Serializable]
    public class PlacematModel
    {
        public NpcPlacematData[] npcs = new NpcPlacematData[0];
    }
}
