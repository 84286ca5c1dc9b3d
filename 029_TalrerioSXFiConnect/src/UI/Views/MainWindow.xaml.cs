/*
 * Code-behind for the main window, which can restore and raise it from a hidden or minimized
 * state. Once the native handle exists, it also hooks the window procedure. The hook handles two
 * messages. One passes min/max sizing to WindowsMaximizeBehavior. The other switches the tray icon
 * between two image resources according to wParam, and the last value is kept in a field so a
 * repeated message changes nothing.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using Talrerio.SXFiConnect.UI.Behaviors;

namespace Talrerio.SXFiConnect.UI.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    /// 
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Holds the last icon state taken from wParam. Because it starts at 0, a first message
        /// carrying 0 leaves the icon as it is.
        /// </summary>
        private int nCurrentIconType = 0;
        public MainWindow()
        {
            InitializeComponent();
            this.Tag = false;
            // The hook can only be added from SourceInitialized, because the HWND does not exist
            // before that event.
            SourceInitialized += win_SourceInitialized;
            // The tray icon is needed also when the window starts hidden (/background).
            NotifyIcon.ForceCreate(false);
        }

        public void BringToForeground()
        {
            if (WindowState == WindowState.Minimized || Visibility == Visibility.Hidden)
            {
                Show();

                // According to some sources these steps gurantee that an app will be brought to foreground.
                if (WindowState == WindowState.Minimized)
                {
                    WindowState = WindowState.Normal;
                }
            }

            Activate();
            // Setting Topmost on and then off raises the window above others without leaving it
            // pinned on top.
            Topmost = true;
            Topmost = false;
            Focus();
        }

        void win_SourceInitialized(object sender, EventArgs e)
        {
            System.IntPtr handle = (new WindowInteropHelper(this)).Handle;
            HwndSource.FromHwnd(handle).AddHook(new HwndSourceHook(WndProc));
        }

        IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // WM_GETMINMAXINFO
            if (msg == 0x0024)
            {
                WindowsMaximizeBehavior.WmGetMinMaxInfo(hwnd, lParam);
            }
            else if (msg == 0x0660)
            {
                // Skips unchanged values. Values other than 0 and 1 are stored but leave the icon
                // as it was.
                if (NotifyIcon != null && nCurrentIconType != (int)wParam)
                {
                    nCurrentIconType = (int)wParam;

                    // Macro is on
                    if (nCurrentIconType == 1)
                    {
                        NotifyIcon.IconSource = GetResourceImageBrush("ImageAppIconMacroOn");
                    }
                    else if (nCurrentIconType == 0)  // Macro is off
                    {
                        NotifyIcon.IconSource = GetResourceImageBrush("ImageAppIcon");
                    }
                }
                // Marks the message handled and returns 1. Every other message returns zero and
                // leaves handled untouched.
                handled = true;
                return new IntPtr(1);
            }

            return IntPtr.Zero;
        }

        public static ImageSource GetResourceImageBrush(string ResName)
        {
            ImageSource ImageBrush = null;
            try
            {
                // FindResource throws when the key is missing. The exception is swallowed and null
                // is returned, so IconSource would then be set to null.
                ImageBrush = (ImageSource)Application.Current.FindResource(ResName);
            }
            catch (Exception)
            {
            }
            return ImageBrush;
        }
    }
}
