using System;
using System.Windows.Forms;
using System.Windows.Input;

namespace Talrerio.Platform.Input
{
    public delegate void HotKeyPressedDelegate(HotKey hotKey);

    /// <summary>
    /// A key with its modifiers; Key is a Win32 virtual-key code and the modifier values equal the
    /// Win32 MOD_ flags.
    /// </summary>
    public class HotKeyGesture
    {
        public Keys Key { get; set; }
        public ModifierKeys Modifiers { get; set; }

        public HotKeyGesture(Keys key, ModifierKeys modifiers)
        {
            Key = key;
            Modifiers = modifiers;
        }

        public bool Matches(HotKeyGesture other)
        {
            return other != null && Key == other.Key && Modifiers == other.Modifiers;
        }
    }

    /// <summary>
    /// A system-wide hotkey; HotKeyService registers it and raises HotKeyPressed when it is pressed.
    /// A zero window handle lets the service use its own message window.
    /// </summary>
    public class HotKey
    {
        public HotKeyGesture Gesture { get; }
        public IntPtr WindowHandle { get; }
        public event HotKeyPressedDelegate HotKeyPressed;

        public HotKey(HotKeyGesture gesture, IntPtr windowHandle)
        {
            Gesture = gesture;
            WindowHandle = windowHandle;
        }

        internal void RaiseHotKeyPressed()
        {
            HotKeyPressed?.Invoke(this);
        }
    }
}
