using System;
using System.Runtime.InteropServices;

namespace Talrerio.SXFiConnect.UI.Behaviors
{
    /// <summary>
    /// Keeps a borderless window inside the work area of its monitor when maximized (WM_GETMINMAXINFO).
    /// </summary>
    public static class WindowsMaximizeBehavior
    {
        private const int MONITOR_DEFAULTTONEAREST = 2;

        [StructLayout(LayoutKind.Sequential)]
        private struct POINT { public int x, y; }

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT { public int left, top, right, bottom; }

        [StructLayout(LayoutKind.Sequential)]
        private struct MINMAXINFO { public POINT ptReserved, ptMaxSize, ptMaxPosition, ptMinTrackSize, ptMaxTrackSize; }

        [StructLayout(LayoutKind.Sequential)]
        private class MONITORINFO
        {
            public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));
            public RECT rcMonitor, rcWork;
            public int dwFlags;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromWindow(IntPtr hwnd, int flags);

        [DllImport("user32.dll")]
        private static extern bool GetMonitorInfo(IntPtr hMonitor, [In, Out] MONITORINFO info);

        public static void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            var mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));
            IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);
            var info = new MONITORINFO();
            if (monitor != IntPtr.Zero && GetMonitorInfo(monitor, info))
            {
                RECT work = info.rcWork, area = info.rcMonitor;
                mmi.ptMaxPosition.x = work.left - area.left;
                mmi.ptMaxPosition.y = work.top - area.top;
                mmi.ptMaxSize.x = work.right - work.left;
                mmi.ptMaxSize.y = work.bottom - work.top;
            }
            Marshal.StructureToPtr(mmi, lParam, true);
        }
    }
}
