using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Fentetia.Interop;
using Fentetia.Pcee.Common;
using System.Diagnostics.CodeAnalysis;

namespace Fentetia.Pcee.Selector
{
    /// <summary>
    /// Holds at most one popup and one tray icon, both created through the injected factories.
    /// </summary>
    public class MainViewModel : FentetiaViewModel
    {
        #region Data members

        private readonly Func<MainViewModel, ISelectorView> selectorViewFactory;
        private readonly Func<MainViewModel, IPceeNotificationAreaIcon> notificationAreaIconFactory;

        // Error checking: these values are threadsafe if lockObject is used.
        private readonly object lockObject = new object();
        /// <summary>
        /// Null when no popup exists. OnSelectorViewClosed resets it so the next OpenSelector
        /// builds a new window.
        /// </summary>
        private ISelectorView currentSelectorView;
        private IPceeNotificationAreaIcon currentNotificationAreaIcon;
        /// <summary>
        /// C# lock is reentrant on the same thread. If building a window calls OpenSelector again,
        /// this flag makes the nested call return.
        /// </summary>
        private bool creatingSelector = false;

        #endregion

        #region construction

        /// <summary>
        /// Initializes a new instance of the MainViewModel class.
        /// </summary>
        /// <param name="selectorViewFactory">Factory function for selector views.</param>
        /// <param name="notificationAreaIconFactory">Factory function for the
        /// notification area icon.</param>
        /// <param name="gateway">FentetiaGateway service</param>
        public MainViewModel(
            Func<MainViewModel, ISelectorView> selectorViewFactory,
            Func<MainViewModel, IPceeNotificationAreaIcon> notificationAreaIconFactory,
            IFentetiaGateway gateway) : base(gateway)
        {
            this.selectorViewFactory = selectorViewFactory;
            this.notificationAreaIconFactory = notificationAreaIconFactory;
        }

        #endregion

        #region public properties

        /// <summary>
        /// Gets a value indicating whether the Fentetia profile editor command exists.
        /// </summary>
        public bool IsEditorInstalled
        {
            get { return !string.IsNullOrEmpty(Gateway.FentetiaProfileEditorCommand); }
        }

        /// <summary>
        /// Gets a value indicating whether the Fentetia demo application command exists.
        /// </summary>
        public bool IsDemoInstalled
        {
            get { return !string.IsNullOrEmpty(Gateway.FentetiaDemoAppCommand); }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Open the settings dialog.
        /// </summary>
        public void OpenSelector()
        {
            lock (lockObject)
            {
                if (creatingSelector)
                    return;

                try
                {
                    creatingSelector = true;
                    if (currentSelectorView == null)
                    {
                        currentSelectorView = selectorViewFactory(this);
                        currentSelectorView.Closed += OnSelectorViewClosed;
                    }
                }
                finally
                {
                    // Cleared even if the factory throws, so a later call can try again.
                    creatingSelector = false;
                }
            }

            // Show runs outside the lock. An existing popup is shown and reactivated rather than
            // duplicated.
            IsSelectorOpened = true;
            currentSelectorView.Show();
        }

        /// <summary>
        /// Add the icon to the tray.
        /// </summary>
        public void ShowInTray()
        {
            lock (lockObject)
            {
                if (currentNotificationAreaIcon == null)
                {
                    // Created once. Repeated calls do nothing until Exit clears it.
                    currentNotificationAreaIcon = notificationAreaIconFactory(this);
                }
            }
        }

        /// <summary>
        /// Exit the application.
        /// </summary>
        public void Exit()
        {
            lock (lockObject)
            {
                if (currentNotificationAreaIcon != null)
                {
                    currentNotificationAreaIcon.Dispose();
                    // Cleared so a later ShowInTray would create a new icon. Under explicit
                    // shutdown mode, Shutdown is what ends the process.
                    currentNotificationAreaIcon = null;
                }

                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Open the Fentetia Profile Editor.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands",
            Justification = "This is an appropriate exception to this rule.")]
        [SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods",
            MessageId = "System.Diagnostics.Process.Start",
            Justification = "This is an appropriate exception to this rule.")]
        public void OpenEditor()
        {
            LaunchProcess(Gateway.FentetiaProfileEditorCommand);
        }

        /// <summary>
        /// Play the Fentetia demo application.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands",
            Justification = "This is an appropriate exception to this rule.")]
        [SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods",
            MessageId = "System.Diagnostics.Process.Start",
            Justification = "This is an appropriate exception to this rule.")]
        public void PlayDemo()
        {
            LaunchProcess(Gateway.FentetiaDemoAppCommand);
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Brings custom profiles in line with the gateway: renames existing ones, adds new ones
        /// and removes any it no longer reports.
        /// </summary>
        protected override void RefreshProfiles()
        {
            // If the editor is invalid then this call would just spam the gateway.
            // That is bad, because we know the DHT2 API can collapse when that happens.
            if (!string.IsNullOrEmpty(Gateway.FentetiaProfileEditorCommand))
            {
                // The gateway is queried once, and that list drives both the updates and the
                // removals.
                var customProfiles = Gateway.GetProfiles().Where(x => IsCustomProfile(x.Id)).ToList();
                foreach (var profile in customProfiles)
                {
                    if(Profiles.CustomProfiles.Any(p => p.Id == profile.Id))
                      Profiles.CustomProfiles.First(p => p.Id == profile.Id).Name = profile.Name;
                    else
                      Profiles.Add(new Common.ProfileInfo(profile.Id) { Name = profile.Name });
                }
                // ToList takes a snapshot of the ids, because removing while enumerating the live
                // CustomProfiles query would change the collection during the loop.
                foreach (int deletedUDProfileId in Profiles.CustomProfiles.Select(x => x.Id).Except(customProfiles.Select(x => x.Id)).ToList())
                    Profiles.Remove(deletedUDProfileId);
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Launches a process if a command is given.
        /// </summary>
        /// <param name="command">The process to launch.</param>
        [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands",
            Justification = "This is an appropriate exception to this rule.")]
        [SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods",
            MessageId = "System.Diagnostics.Process.Start",
            Justification = "This is an appropriate exception to this rule.")]
        private static void LaunchProcess(string command)
        {
            // A null or empty command does nothing. The whole string is used as the file name, and
            // a start failure propagates to the caller.
            if (!string.IsNullOrEmpty(command))
                Process.Start(command);
        }

        /// <summary>
        /// Keep track for when the selector closes so we know we should create a new one.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event arguments.</param>
        private void OnSelectorViewClosed(object sender, EventArgs e)
        {
            lock (lockObject)
            {
                // Only views registered in OpenSelector reach here.
                var view = (ISelectorView)sender;
                // Detaches so the closed window keeps no reference to this handler.
                view.Closed -= OnSelectorViewClosed;

                // Maybe a new selector is open
                if (currentSelectorView == view)
                    currentSelectorView = null;
            }
        }
        #endregion
    }
}
