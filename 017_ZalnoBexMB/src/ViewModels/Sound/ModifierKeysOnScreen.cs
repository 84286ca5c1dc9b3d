using System;

namespace ZalnoBex.MB.ViewModels.Sound
{
    /// <summary>
    /// Represents the real virtual keys stroke for the selected key combination from OnScreen keyboard
    /// </summary>
    [Flags]
    internal enum ModifierKeysOnScreen
    {
        /// <summary>
        /// Values are powers of two so modifiers combine with OR. For example, Ctrl|Shift is 6.
        /// </summary>
        None = 0,
        Alt = 1,
        Ctrl = 2,
        Shift = 4,
        Windows = 8
    }
}
