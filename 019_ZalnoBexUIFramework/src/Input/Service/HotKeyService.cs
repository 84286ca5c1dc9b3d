using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace Talrerio.Platform.Input.Service
{
    /// <summary>
    /// Keeps the hotkeys by owner id and registers them with Windows (RegisterHotKey) while the
    /// service is enabled. WM_HOTKEY messages reach a message-only window made on first use, so
    /// the first registration must happen on a dispatcher thread.
    /// </summary>
    public class HotKeyService
    {
        private const int WM_HOTKEY = 0x0312;
        private static readonly IntPtr HWND_MESSAGE = new IntPtr(-3);
        public static HotKeyService Instance { get; } = new HotKeyService();

        private readonly Dictionary<string, HotKey> hotKeys = new Dictionary<string, HotKey>();
        private readonly Dictionary<HotKey, int> registeredIds = new Dictionary<HotKey, int>();
        private HwndSource messageWindow;
        private int nextId;
        private bool isEnabled = true;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        private HotKeyService()
        {
        }

        /// <summary>
        /// Turning it off unregisters every hotkey but keeps them, so turning it on again restores
        /// them.
        /// </summary>
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                foreach (var hotKey in hotKeys.Values)
                {
                    if (isEnabled) Register(hotKey); else Unregister(hotKey);
                }
            }
        }

        /// <summary>
        /// Replaces the hotkey held under id.
        /// </summary>
        public void UpdateHotKey(string id, HotKey hotKey)
        {
            DeleteHotKey(id);
            hotKeys[id] = hotKey;
            if (isEnabled)
            {
                Register(hotKey);
            }
        }

        public void DeleteHotKey(string id)
        {
            HotKey hotKey;
            if (hotKeys.TryGetValue(id, out hotKey))
            {
                Unregister(hotKey);
                hotKeys.Remove(id);
            }
        }

        /// <summary>
        /// Frees the gesture of another owner, so it can be given to a new hotkey.
        /// </summary>
        public void DisableHotKey(string id)
        {
            DeleteHotKey(id);
        }

        public bool IsHotKeyOccupied(HotKeyGesture gesture, out KeyValuePair<string, HotKey> existHotKey)
        {
            existHotKey = hotKeys.FirstOrDefault(p => p.Value.Gesture.Matches(gesture));
            return existHotKey.Key != null;
        }

        private IntPtr GetWindowHandle(HotKey hotKey)
        {
            if (hotKey.WindowHandle != IntPtr.Zero)
            {
                return hotKey.WindowHandle;
            }
            if (messageWindow == null)
            {
                messageWindow = new HwndSource(new HwndSourceParameters("HotKeyService") { ParentWindow = HWND_MESSAGE });
                messageWindow.AddHook(WndProc);
            }
            return messageWindow.Handle;
        }

        private void Register(HotKey hotKey)
        {
            int id = ++nextId;
            if (RegisterHotKey(GetWindowHandle(hotKey), id, (uint)hotKey.Gesture.Modifiers, (uint)hotKey.Gesture.Key))
            {
                registeredIds[hotKey] = id;
            }
        }

        private void Unregister(HotKey hotKey)
        {
            int id;
            if (registeredIds.TryGetValue(hotKey, out id))
            {
                UnregisterHotKey(GetWindowHandle(hotKey), id);
                registeredIds.Remove(hotKey);
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_HOTKEY)
            {
                var hotKey = registeredIds.FirstOrDefault(p => p.Value == wParam.ToInt32()).Key;
                if (hotKey != null)
                {
                    hotKey.RaiseHotKeyPressed();
                    handled = true;
                }
            }
            return IntPtr.Zero;
        }
    }
}
