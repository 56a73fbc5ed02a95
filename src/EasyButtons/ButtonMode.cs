/*
 * Three button enabling modes; AlwaysEnabled, value zero, is the default.
 */
namespace EasyButtons
{
    public enum ButtonMode
    {
        AlwaysEnabled,
        EnabledInPlayMode,
        DisabledInPlayMode
    }
}
