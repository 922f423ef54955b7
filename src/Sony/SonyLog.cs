using UnityEngine;

namespace Sony
{
    /// <summary>
    /// The publisher scripts' logger; it writes like LogIt.
    /// </summary>
    public static class SonyLog
    {
        public static void Error(object context, string message)
        {
            Debug.LogError(LogIt.Format(context, message));
        }

        public static void Warning(object context, string message)
        {
            Debug.LogWarning(LogIt.Format(context, message));
        }
    }
}
