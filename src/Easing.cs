/// <summary>Easing curves on 0..1</summary>
public static class Easing
{
    /// <summary>Slow start and end (smoothstep): 0 at 0, 0.5 at 0.5, 1 at 1</summary>
    public static float EaseInOut(float t) => t * t * (3f - 2f * t);
}
