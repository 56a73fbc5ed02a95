/// <summary>
/// Four easing modes; Linear, being value zero, is the default.
/// </summary>
public enum EaseAnimator2D
{
    Linear,
    EaseIn,
    EaseOut,
    EaseInOut
}
