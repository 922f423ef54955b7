using UnityEngine;

namespace QuameVio.Lannodex
{
    /// <summary>
    /// Icons by id (a BoosterType name or a character id), the sprites under Resources/Icons.
    /// </summary>
    public class IconDatabase : ScriptableObject
    {
        private const string IconFolder = "Icons/";

        public Sprite GetIcon(string iconId)
        {
            if (string.IsNullOrEmpty(iconId))
            {
                LogIt.Error(this, "Cannot get an icon for a null or empty id");
                return null;
            }
            Sprite icon = Resources.Load<Sprite>(IconFolder + iconId);
            if (icon == null)
            {
                LogIt.Error(this, "No icon for " + iconId);
            }
            return icon;
        }
    }
}
