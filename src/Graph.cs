public enum Graph
{
    Normal,
    Sqrt,
    Circle,
    // Same value as Normal: Easing's presets use Pow and Animator2d only has a Normal case.
    Pow = Normal
}
