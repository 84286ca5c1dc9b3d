/*
 * Sets up the main window by binding a home-page view model and forwarding load, close and
 * title-bar drag events to its commands, then creates the tray icon. Once the native handle
 * exists, it hooks the window procedure. A custom window message switches the tray icon between
 * two resource images according to wParam, and BringToForeground restores a hidden or minimized
 * window.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Talrerio.SBConnect2.ViewModels;
using ZalnoBex.UI.Framework.ViewModels;

namespace ZalnoBex.UI.Views
{
    public partial class MainWindow
    {
        private const int DevMgrMsgId = 1632;
        /// <summary>
        /// Last icon state applied from wParam; it starts at 0, so a first message carrying 0
        /// leaves the icon unchanged.
        /// </summary>
        int nCurrentIconType = 0;
        public MainWindow()
        {
            InitializeComponent();
            Tag = false;
            this.SourceInitialized += new EventHandler(win_SourceInitialized);

            // The window shows the home page, which lists the devices and holds their product pages.
            HomePageViewModel homePage = new HomePageViewModel(new NavigationService());
            DataContext = homePage;
            Loaded += (s, e) => homePage.AppLoadedCommand.Execute(null);
            Closing += (s, e) => homePage.AppCloseCommand.Execute(e);
            gridTitleBar.MouseLeftButtonDown += (s, e) => homePage.AppMoveCommand.Execute(e);
            // The tray icon is needed also when the window starts hidden (/background).
            NotifyIcon.ForceCreate(false);
        }

        /// <summary>
        /// App's signal thread calls this through the dispatcher when another launch sets the
        /// shared event.
        /// </summary>
        public void BringToForeground()
        {
            if (WindowState == WindowState.Minimized || this.Visibility == Visibility.Hidden)
            {
                Show();
               
                if (WindowState == WindowState.Minimized)
                {
                    WindowState = WindowState.Normal;
                }
            }

            Activate();
            // Switching Topmost on and then off lifts the window above others without leaving it
            // pinned on top.
            Topmost = true;  // important
            Topmost = false; // important
            Focus();         // important
        }

        /// <summary>
        /// The hook is added here because the window's HWND does not exist before
        /// SourceInitialized.
        /// </summary>
        void win_SourceInitialized(object sender, EventArgs e)
        {
            IntPtr handle = (new System.Windows.Interop.WindowInteropHelper(this)).Handle;
            System.Windows.Interop.HwndSource src = System.Windows.Interop.HwndSource.FromHwnd(handle);
            src.AddHook(new System.Windows.Interop.HwndSourceHook(WndProc));
        }
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case DevMgrMsgId:
                    if (NotifyIcon != null)
                    {
                        // Only a changed value updates the icon: 1 selects the macro-on image, 0
                        // the plain one, and any other value is stored but keeps the current
                        // image.
                        if (nCurrentIconType != (int)wParam)
                        {
                            nCurrentIconType = (int)wParam;
                            if (nCurrentIconType == 1)
                            {
                                NotifyIcon.IconSource =
                                    GetResourceImageBrush("ImageAppIconMacroOn");
                            }
                            else if (nCurrentIconType == 0)
                            {
                                NotifyIcon.IconSource =
                                    GetResourceImageBrush("ImageAppIcon");
                            }
                        }
                    }
                    // The message is marked handled and answered with 1 even when NotifyIcon is
                    // null or the value is unchanged.
                    handled = true;
                    return new IntPtr(1);
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Returns null when the resource is missing or is not an ImageSource, because FindResource
        /// throws and the exception is swallowed.
        /// </summary>
        public static ImageSource GetResourceImageBrush(string ResName)
        {
            ImageSource myBrush = null;
            try
            {
                myBrush = (ImageSource)(System.Windows.Application.Current.FindResource(ResName));
            }
            catch (Exception) { }
            return myBrush;
        }
    }
}
