using System.Collections.Generic;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// The level being played and its configuration, set when the level is started.
    /// </summary>
    public static class BaseGameInitializer
    {
        private static readonly Dictionary<string, bool> configuration = new Dictionary<string, bool>();

        public static int LevelNumber { get; private set; }

        public static void StartLevel(int levelNumber, params string[] enabledKeys)
        {
            LevelNumber = levelNumber;
            // Clearing here keeps a previous level's keys from carrying over.
            configuration.Clear();
            foreach (var key in enabledKeys)
            {
                configuration[key] = true;
            }
        }

        /// <summary>
        /// Only keys passed to StartLevel are stored, all as true. Any other key returns
        /// defaultValue.
        /// </summary>
        public static bool GetLevelConfiguration(string key, bool defaultValue)
        {
            bool value;
            return configuration.TryGetValue(key, out value) ? value : defaultValue;
        }
    }
}
