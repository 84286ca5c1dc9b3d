/*
 * Wraps a GoogleAnalytics.Core tracker behind one lazily created shared instance, so callers can
 * send events, exceptions and views. Initialize must run first: it stores a TrackerConfig and
 * builds a PlatformInfoProvider from it, including a user agent read through urlmon. StartTracking
 * then creates a TrackerManager over that provider and asks it for the tracker named by the
 * config's TrackerId, copying the app and user fields onto it. The send methods check only that a
 * tracker reference exists. StopTracking closes the tracker through the manager, and
 * ReleaseTracker drops the manager, tracker and provider references.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using GoogleAnalytics.Core;

namespace Talrerio.Platform.Analytics
{
    public class GoogleAnalyticsTracker
    {
        private TrackerManager trackerManager;
        private PlatformInfoProvider platforminfoProvider;
        /// <summary>
        /// Set by StartTracking and cleared only by ReleaseTracker; every send method uses it as
        /// its gate.
        /// </summary>
        private Tracker theTracker;
        private bool isTracking;

        /// <summary>
        /// Holds the app and user values that Initialize copies into the provider and StartTracking
        /// copies onto the tracker.
        /// </summary>
        public class TrackerConfig
        {
            public TrackerConfig(
                string appTitle,
                string appId,
                string appLanguage,
                string appVersion,
                string clientID,
                string userID,
                string trackerId,
                Dimensions screenResolution)
            {
                AppTitle = appTitle;
                AppId = appId;
                AppLanguage = appLanguage;
                AppVersion = appVersion;
                ClientID = clientID;
                UserID = userID;
                TrackerId = trackerId;
                ScreenResolution = screenResolution;
            }

            /// <summary>
            /// Takes the app-level fields from the shared instance's stored config, so Initialize
            /// must already have run; before that trackerConfig is null and this constructor throws
            /// NullReferenceException.
            /// </summary>
            public TrackerConfig(string userID, string clientID)
            {
                UserID = userID;
                ClientID = clientID;
                AppTitle = GoogleAnalyticsTracker.Instance.trackerConfig.AppTitle;
                AppId = GoogleAnalyticsTracker.Instance.trackerConfig.AppId;
                AppLanguage = GoogleAnalyticsTracker.Instance.trackerConfig.AppLanguage;
                AppVersion = GoogleAnalyticsTracker.Instance.trackerConfig.AppVersion;
                TrackerId = GoogleAnalyticsTracker.Instance.trackerConfig.TrackerId;
                ScreenResolution = GoogleAnalyticsTracker.Instance.trackerConfig.ScreenResolution;
            }

            public string AppTitle { get; set; }
            public string AppId { get; set; }
            public string AppLanguage { get; set; }
            public string AppVersion { get; set; }
            public string ClientID { get; set; }
            public string UserID { get; set; }
            public string TrackerId { get; set; }
            public Dimensions ScreenResolution { get; set; }
        }

        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private TrackerConfig trackerConfig;

        #region For singleton pattern

        private static GoogleAnalyticsTracker instance;

        private GoogleAnalyticsTracker()
        {
        }

        /// <summary>
        /// The first read creates the instance; later reads return that same object.
        /// </summary>
        public static GoogleAnalyticsTracker Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GoogleAnalyticsTracker();
                }

                return instance;
            }
        }

        #endregion

        /// <summary>
        /// Fills the caller's buffer with the user agent string; size is passed by reference and
        /// starts as the buffer capacity.
        /// </summary>
        [DllImport("urlmon.dll")]
        private static extern int ObtainUserAgentString(
            int option,
            StringBuilder buffer,
            ref uint size);

        /// <summary>
        /// Replaces any earlier config and provider, so a second call builds a fresh provider from
        /// the new values.
        /// </summary>
        public void Initialize(TrackerConfig trackerConfig)
        {
            this.trackerConfig = trackerConfig;

            platforminfoProvider = new PlatformInfoProvider
                                       {
                                           AnonymousClientId = this.trackerConfig.ClientID,
                                           ScreenResolution = this.trackerConfig.ScreenResolution,
                                           UserAgent = GetUserAgentString(),
                                           UserLanguage = this.trackerConfig.AppLanguage
                                       };
            platforminfoProvider.ScreenResolutionChanged +=
                new EventHandler(OnScreenResolutionChanged);
        }

        /// <summary>
        /// Updates the stored config, which the two-argument TrackerConfig constructor copies from,
        /// and the live provider; before Initialize both are null and the call does nothing.
        /// </summary>
        public void SetUserLangugue(string userLanguage)
        {
            if (trackerConfig != null)
            {
                trackerConfig.AppLanguage = userLanguage;
            }

            if (platforminfoProvider != null)
            {
                platforminfoProvider.UserLanguage = userLanguage;
            }
        }

        /// <summary>
        /// Same two-part update as SetUserLangugue, applied to the screen resolution.
        /// </summary>
        public void SetScreenResolution(Dimensions resolution)
        {
            if (trackerConfig != null)
            {
                trackerConfig.ScreenResolution = resolution;
            }

            if (platforminfoProvider != null)
            {
                platforminfoProvider.ScreenResolution = resolution;
            }
        }

        private void OnScreenResolutionChanged(object sender, EventArgs e)
        {
            Logger.Debug("Screen resolution change detected in GoogleAnalyticsTracker");
        }

        /// <summary>
        /// Without a tracker from StartTracking the event is dropped and nothing is logged.
        /// </summary>
        public void SendEvent(string category, string action, string label, long value)
        {
            if (theTracker != null)
            {
                theTracker.SendEvent(category, action, label, value);
                Logger.Debug(
                    string.Format("Send Event: \"{0}\" \"{1}\" \"{2}\" \"{3}\"", category, action, label, value));
            }
        }

        public void SendException(string description, bool isFatal)
        {
            if (theTracker != null)
            {
                theTracker.SendException(description, isFatal);
                // Logged at Error level, unlike events and views, which are logged at Debug.
                Logger.Error(string.Format("Send Exception: {0}, is fatal : {1}", description, isFatal));
            }
        }

        public void SendView(string viewName)
        {
            if (theTracker != null)
            {
                theTracker.SendView(viewName);
                Logger.Debug("Send View: " + viewName);
            }
        }

        public void StartTracking()
        {
            try
            {
                if (platforminfoProvider != null)
                {
                    platforminfoProvider.ScreenResolutionChanged +=
                        new EventHandler(OnScreenResolutionChanged);
                }

                // The manager is kept across StartTracking calls until ReleaseTracker clears it,
                // so it stays bound to the provider that existed when it was first built.
                if (trackerManager == null)
                {
                    // initialize a tracker manager
                    trackerManager = new TrackerManager(platforminfoProvider);
                }

                // create a tracker given a tracker id
                theTracker = trackerManager.GetTracker(trackerConfig.TrackerId);
                // If GetTracker returns null, or trackerConfig is still null, these lines throw
                // before isTracking is set, and control passes to the catch below.
                theTracker.AppName = trackerConfig.AppTitle;
                theTracker.AppId = trackerConfig.AppId;
                theTracker.AppVersion = trackerConfig.AppVersion;
                theTracker.UserId = trackerConfig.UserID;

                isTracking = theTracker != null;
            }
            catch (Exception ex)
            {
                // Any exception in the block ends here, so StartTracking itself never throws.
                Logger.Error("Error when creating PlatformInfoProvider, exception is " + ex);
            }
        }

        private static string GetUserAgentString()
        {
            // Buffer capacity of 1024 characters, passed both to the StringBuilder and, by
            // reference, to the native call.
            var cSize = (uint)1024;
            var sb = new StringBuilder((int)cSize);

            try
            {
                ObtainUserAgentString(0, sb, ref cSize);
                // Removes every occurrence of the substring, so "Windows NT 6.1; Tablet PC 2.0"
                // becomes "Windows NT 6.1;  2.0".
                sb.Replace("Tablet PC", "");
            }
            catch (Exception ex)
            {
                // On failure the buffer may be empty, and that string is still returned as the
                // user agent.
                Logger.Error("Error when getting user agent: " + ex);
            }

            Logger.Debug("User agent string is: " + sb);

            return sb.ToString();
        }

        /// <summary>
        /// theTracker keeps its reference here, so the send methods still pass their null check
        /// until ReleaseTracker runs.
        /// </summary>
        public void StopTracking()
        {
            isTracking = false;

            if (trackerManager != null && theTracker != null)
            {
                trackerManager.CloseTracker(theTracker);
            }
        }

        /// <summary>
        /// Only clears the references; CloseTracker is called by StopTracking, not here.
        /// </summary>
        public void ReleaseTracker()
        {
            theTracker = null;
            trackerManager = null;
            platforminfoProvider = null;
        }
    }
}
