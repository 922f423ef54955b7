using UnityEngine;

/// <summary>
/// The game's logger. The context is a tag string or the object that logs; each line starts with
/// its name.
/// </summary>
public static class LogIt
{
    public static void Error(object context, string message)
    {
        Debug.LogError(Format(context, message));
    }

    public static void Warn(object context, string message)
    {
        Debug.LogWarning(Format(context, message));
    }

    public static void Garth(object context, string message)
    {
        Debug.Log(Format(context, message));
    }

    public static void Log(string message)
    {
        Debug.Log(message);
    }

    public static void Tom(string message)
    {
        Debug.Log(message);
    }

    internal static string Format(object context, string message)
    {
        return "[" + ContextName(context) + "] " + message;
    }

    private static string ContextName(object context)
    {
        if (context == null)
        {
            return "null";
        }
        string tag = context as string;
        if (tag != null)
        {
            return tag;
        }
        Object unityObject = context as Object;
        if (!ReferenceEquals(unityObject, null))
        {
            // A destroyed object still has its type; its name may be gone.
            return unityObject ? context.GetType().Name + " " + unityObject.name : context.GetType().Name;
        }
        return context.GetType().Name;
    }
}
