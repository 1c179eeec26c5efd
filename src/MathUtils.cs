/// <summary>
/// Easing equations chosen by flags: a curve (EASE_QUAD) and its direction (EASE_IN).
/// </summary>
public static class MathUtils
{
    public delegate float EaseEquation(float start, float end, float t);

    public const int EASE_IN = 1;
    public const int EASE_QUAD = 2;

    /// <summary>
    /// Quadratic ease-in for EASE_QUAD | EASE_IN; anything else is linear.
    /// </summary>
    public static EaseEquation GetEaseEquation(int flags)
    {
        if ((flags & EASE_QUAD) != 0 && (flags & EASE_IN) != 0)
        {
            return (start, end, t) => start + (end - start) * t * t;
        }

        return (start, end, t) => start + (end - start) * t;
    }
}
