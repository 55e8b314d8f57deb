using UnityEngine;

/// <summary>Easing curves used for interpolation</summary>
public enum EasingType
{
    /// <summary>No easing, no acceleration</summary>
    Constant,

    /// <summary>Linear easing, no acceleration</summary>
    Linear,

    /// <summary>Easing: Slow start</summary>
    EaseIn,

    /// <summary>Easing: Slow end</summary>
    EaseOut,

    /// <summary>Easing: Slow start and end</summary>
    EaseInOut,

    /// <summary>Easing: Slow start, using a cubic function</summary>
    EaseInCubic,

    /// <summary>Easing: Slow end, using a cubic function</summary>
    EaseOutCubic,

    /// <summary>Easing: Slow start and end, using a cubic function</summary>
    EaseInOutCubic
}
