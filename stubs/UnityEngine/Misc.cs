// Stand-in for Debug, Time, Application, SystemInfo, WWW and the inspector attributes (Unity engine is not available here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace UnityEngine
{
    /// <summary>
    /// Debug output goes both to EngineHost.Log and to standard error, time comes from EngineHost's
    /// frame counter at a fixed 60 frames a second, OpenURL only records and logs the URL, and
    /// device details are fixed strings.
    /// </summary>
    public static class Debug
    {
        static void Write(string line)
        {
            EngineHost.Log.Add(line);
            Console.Error.WriteLine(line);
        }

        public static void Log(object message) => Write(message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Write("Warning: " + (message?.ToString() ?? "Null"));
        public static void LogError(object message) => Write("Error: " + (message?.ToString() ?? "Null"));
        public static void LogException(Exception exception) => EngineHost.LogException(exception);
    }

    public static class Time
    {
        public static int frameCount => EngineHost.s_frame;
        public static float time => (float)(EngineHost.s_frame / 60.0);
        public static float deltaTime => 1f / 60f;
        public static float realtimeSinceStartup => time;
    }

    public static class Application
    {
        public static string persistentDataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "playerdata");
        public static List<string> OpenedUrls { get; } = new List<string>();

        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Debug.Log("OpenURL " + url);
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => "standin-device-0001";
        public static string deviceModel => "Stand-in Device";
        public static string operatingSystem => "Stand-in OS 1.0";
    }

    public class WWW
    {
        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }
}
