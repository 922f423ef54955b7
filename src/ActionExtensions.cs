using System;

public static class ActionExtensions
{
    /// <summary>
    /// Invokes the action when there is one.
    /// </summary>
    public static void Dispatch(this Action action)
    {
        if (action != null)
        {
            action();
        }
    }
}
