/*
 * These are bit flags that combine, so Ctrl with Shift is 2 + 4 = 6.
 */
using System;

namespace ZalnoBex.UI.Framework.CMDViewModels.ScoutMode
{
    [Flags]
    internal enum ModifierKeysOnScreen
    {
        None = 0,
        Alt = 1,
        Ctrl = 2,
        Shift = 4,
        Windows = 8
    }
}
