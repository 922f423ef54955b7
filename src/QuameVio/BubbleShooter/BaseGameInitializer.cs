using System.Collections.Generic;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// The level being played and its configuration, set when the level is started.
    /// </summary>
    public static class BaseGameInitializer
    {
        private static readonly Dictionary<string, bool> s_configuration = new Dictionary<string, bool>();

        public static int LevelNumber { get; private set; }

        public static void StartLevel(int levelNumber, params string[] enabledKeys)
        {
            LevelNumber = levelNumber;
            s_configuration.Clear();
            foreach (var key in enabledKeys)
            {
                s_configuration[key] = true;
            }
        }

        public static void SetLevelConfiguration(string key, bool value)
        {
            s_configuration[key] = value;
        }

        public static bool GetLevelConfiguration(string key, bool defaultValue)
        {
            bool value;
            return s_configuration.TryGetValue(key, out value) ? value : defaultValue;
        }
    }
}
