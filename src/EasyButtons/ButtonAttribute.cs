using System;

namespace EasyButtons
{
    /// <summary>
    /// Makes a method appear as a button in the Inspector window.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public sealed class ButtonAttribute : Attribute
    {
        public ButtonMode mode;

        /// <summary>
        /// Omitting the argument gives AlwaysEnabled, the same as SayMyName's explicit mode.
        /// </summary>
        public ButtonAttribute(ButtonMode mode = ButtonMode.AlwaysEnabled)
        {
            this.mode = mode;
        }
    }
}
