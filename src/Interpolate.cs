using System;

/// <summary>
/// Easing curves: the value at elapsedTime of a move from start by distance over duration.
/// </summary>
public static class Interpolate
{
    public static float Linear(float start, float distance, float elapsedTime, float duration)
    {
        return distance * Progress(elapsedTime, duration) + start;
    }

    public static float EaseInQuad(float start, float distance, float elapsedTime, float duration)
    {
        float t = Progress(elapsedTime, duration);
        return distance * t * t + start;
    }

    public static float EaseOutQuad(float start, float distance, float elapsedTime, float duration)
    {
        float t = Progress(elapsedTime, duration);
        return -distance * t * (t - 2f) + start;
    }

    public static float EaseInOutSine(float start, float distance, float elapsedTime, float duration)
    {
        float t = Progress(elapsedTime, duration);
        return -distance / 2f * ((float)Math.Cos(Math.PI * t) - 1f) + start;
    }

    // Elapsed time over duration; a zero duration counts as finished.
    private static float Progress(float elapsedTime, float duration)
    {
        if (duration <= 0f)
        {
            return 1f;
        }
        return elapsedTime / duration;
    }
}
