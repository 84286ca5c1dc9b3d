using Talrerio.Platform.Analytics;
using Talrerio.Platform.Cloud;
using Talrerio.Platform.Storage;
using Talrerio.Platform.Storage.Utils;
using GoogleAnalytics.Core;
using log4net;
using Microsoft.Win32;
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace ZalnoBex.UI.Views {
    /// <summary>
    /// App
    /// </summary>
    public partial class App : System.Windows.Application {

        private const string TrackerId = "YOUR_TRACKER_ID";
        public string userID;
        private const string AnalyticsCategoryUsage = "Usage";
        private const string AnalyticsActionApplicationLaunch = "Application Launch";
        private bool crashHandled;
        private EventWaitHandle eventWaitHandle;
        private Mutex mutex;
        public string appTitle = "Sound Blaster Connect";
        public string appId = "Sound Blaster Connect 2";
        public string appLanguague = "en-US";
        public string appVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        public string clientID = Guid.NewGuid().ToString();
        private object handleCrashLock = new object();

        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public App() {
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(AppCurrentDomainOnUnhandledException);
            Current.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(CurDispatcherOnUnhandledException);
        }

        private void GetUserID() {
            TalrerioAccount.Instance.Token = UserManager.Instance.RegistrationInfo.GetAccessToken();
            try {
                bool gotUser = System.Threading.Tasks.Task.Run(() => TalrerioAccount.Instance.FetchUser()).Result;
                if (gotUser) {
                    userID = TalrerioAccount.Instance.User.Email;
                } else {
                    userID = null;
                }
            } catch (Exception) {
                userID = null;
            }
        }

        private void GetClientID() {
            if (UserManager.Instance.RegistrationInfo.GetSignedInState()) {
                clientID = null;
            }
        }

        public void InitializeGoogleAnalytics() {
            string trackerId = TrackerId;
            GetClientID();
            GetUserID();
            double screenHeight = SystemParameters.PrimaryScreenHeight;
            double screenWidth = SystemParameters.PrimaryScreenWidth;
            GoogleAnalyticsTracker.TrackerConfig config = new GoogleAnalyticsTracker.TrackerConfig(appTitle, appId, "en-US", appVersion, clientID, userID, trackerId, new Dimensions((int)screenWidth, (int)screenHeight));
            try {
                GoogleAnalyticsTracker.Instance.Initialize(config);
            } catch (Exception ex) {
                Logger.Error(string.Format("Error when initializing GoogleAnalyticsTracker, exception is {0}", ex));
            }
            GoogleAnalyticsTracker.Instance.StartTracking();
            SendDailyAppUsageEvent();
        }

        public void SendDailyAppUsageEvent() {
            long lastUsed = RegistryKeyUtility.GetCurrentUserRegistryKey("", "LastUsed", appId, 0L);
            long daysSinceLastUse = 0L;
            try {
                if (lastUsed != 0L) {
                    DateTime lastUsedTime = DateTime.FromBinary(lastUsed);
                    double days = Math.Ceiling((DateTime.Now - lastUsedTime).TotalDays);
                    daysSinceLastUse = Convert.ToInt64(days);
                }
                Logger.Info("Last used since " + daysSinceLastUse + " days ago");
            } catch {
            }
            GoogleAnalyticsTracker.Instance.SendEvent(AnalyticsCategoryUsage, AnalyticsActionApplicationLaunch, appId, daysSinceLastUse);
        }

        private void CurDispatcherOnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e) {
            Logger.Error(string.Format("Unhandled exception has occurred in current dispatcher, exception is {0}", e?.Exception));
            Logger.Error(string.Format("InnerException is {0}", e?.Exception?.InnerException?.ToString()));
            Logger.Error(string.Format("StackTrace is {0}", e?.Exception?.StackTrace?.ToString()));
            HandleCrash(e?.Exception?.ToString());
        }

        private static string GetSystemInfo() {
            return new StringBuilder()
                .Append(string.Format("App version is {0}, \n", Assembly.GetExecutingAssembly().GetName().Version))
                .Append(string.Format("App directory is {0}, \n", Environment.CurrentDirectory))
                .Append(string.Format("OS version is {0}, \n", Environment.OSVersion))
                .Append(string.Format("Is 64 bit OS? {0}, \n", Environment.Is64BitOperatingSystem))
                .Append(string.Format(".Net version is {0}", Environment.Version))
                .ToString();
        }

        private void HandleCrash(string description) {
            lock (handleCrashLock) {
                if (!crashHandled) {
                    crashHandled = true;
                    GoogleAnalyticsTracker.Instance.SendException(description ?? "Unknown exception", true);
                }
            }
        }

        private void AppCurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e) {
            Logger.Error(string.Format("Unhandled exception has occurred in app current domain, exception is {0}", e?.ExceptionObject));
            Logger.Error(string.Format("InnerException is {0}", ((Exception)e?.ExceptionObject)?.InnerException?.ToString()));
            Logger.Error(string.Format("StackTrace is {0}", ((Exception)e?.ExceptionObject)?.StackTrace?.ToString()));
            HandleCrash(e?.ExceptionObject?.ToString());
        }

        private void Application_Startup(object sender, StartupEventArgs e) {
            Logger.Info("Application_Startup");
            Logger.Info("Application and system info is: " + GetSystemInfo());
            InitializeGoogleAnalytics();
            bool isFirstInstance;
            mutex = new Mutex(true, "{4aad218a-1566-46db-abd8-d240da006653}", out isFirstInstance);
            eventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset, "{954a9f2a-8c14-4934-9156-d6b0223abf37}");
            GC.KeepAlive(mutex);
            if (isFirstInstance) {
                Current.MainWindow = new MainWindow();
                if (e.Args.Length != 0 && e.Args.Contains("/background")) {
                    if (UserManager.Instance.UserSettingsIO.GetAutoRun()) {
                        Current.MainWindow.Hide();
                    } else {
                        Shutdown();
                    }
                } else {
                    Current.MainWindow.Show();
                }
                Thread signalThread = new Thread(() => {
                    while (eventWaitHandle.WaitOne()) {
                        Current.Dispatcher.BeginInvoke(new Action(() => {
                            ((MainWindow)Current.MainWindow).BringToForeground();
                        }));
                    }
                });
                signalThread.IsBackground = true;
                signalThread.Start();
                return;
            }
            if (e.Args.Length == 0 || !e.Args.Contains("/background")) {
                eventWaitHandle.Set();
            }
            Shutdown();
        }

        private void Application_Exit(object sender, ExitEventArgs e) {
            Console.WriteLine("Application exit!");
            RegistryKeyUtility.SetCurrentUserRegistryKey("", "LastUsed", appId, DateTime.Now.ToBinary());
            GoogleAnalyticsTracker.Instance.StopTracking();
            GoogleAnalyticsTracker.Instance.ReleaseTracker();
        }
    }
}
