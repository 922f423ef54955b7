using UnityEngine;

namespace QuameVio.Lannodex
{
    /// <summary>
    /// One tutorial panel: localization ids of its title and text, and its picture.
    /// </summary>
    public class Ftue
    {
        public string titleId;
        public string textId;
        public Sprite sprite;
    }
}
