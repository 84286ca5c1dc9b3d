/*
 * Navigates the application's main window to a relative page URI and re-raises that window's
 * Navigating event. The window is looked up lazily on first use and then kept for later calls.
 */
using System;
using System.Windows;
using System.Windows.Navigation;

namespace ZalnoBex.UI.Framework.ViewModels
{
    public class NavigationService : INavigationService
    {
        public event NavigatingCancelEventHandler Navigating;

        private NavigationWindow mainFrame;

        public void Navigate(string sourcePageType)
        {
            if (EnsureMainFrame())
            {
                this.mainFrame.Navigate(new Uri(sourcePageType, UriKind.Relative));
            }
        }

        public void Navigate(string sourcePageType, object parameter)
        {
        }

        public void GoBack()
        {
        }

        /// <summary>
        /// The window is looked up until it is found. If MainWindow is not a NavigationWindow,
        /// Navigate does nothing and the lookup is tried again on the next call.
        /// </summary>
        private bool EnsureMainFrame()
        {
            if (this.mainFrame != null)
            {
                return true;
            }

            this.mainFrame = Application.Current.MainWindow as NavigationWindow;

            if (this.mainFrame != null)
            {
                // Attached only once, on the first successful lookup, because later calls return
                // early.
                this.mainFrame.Navigating += (s, e) =>
                {
                    if (Navigating != null)
                        Navigating(s, e);
                };

                return true;
            }

            return false;
        }
    }
}
