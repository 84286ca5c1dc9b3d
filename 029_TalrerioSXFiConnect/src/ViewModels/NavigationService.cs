/*
 * Resolves the application's main window as a NavigationWindow on first use and navigates it by
 * relative URI. The overload with a parameter and GoBack do nothing.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Talrerio.SXFiConnect.ViewModels
{
    public class NavigationService : INavigationService
    {
        NavigationWindow mainFrame;

        public event NavigatingCancelEventHandler Navigating;

        public void Navigate(string sourcePageType)
        {
            if (EnsureMainFrame())
            {
                mainFrame.Navigate(new Uri(sourcePageType, UriKind.Relative));
            }
        }

        public void Navigate(string sourcePageType, object parameter)
        {
        }

        public void GoBack()
        {
        }

        /// <summary>
        /// Caches the main window once it is a NavigationWindow. Until then, every call retries and
        /// Navigate does nothing.
        /// </summary>
        private bool EnsureMainFrame()
        {
            if (mainFrame != null)
            {
                return true;
            }

            mainFrame = Application.Current.MainWindow as NavigationWindow;
            if (mainFrame != null)
            {
                // Relays the window's Navigating events through this service's own event. The
                // handler is attached only once, because the cached frame short-circuits later
                // calls.
                mainFrame.Navigating += (s, e) => { if (Navigating != null) { Navigating(s,e); } };
                return true;
            }

            return false;
        }
    }
}
