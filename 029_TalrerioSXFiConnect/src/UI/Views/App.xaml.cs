using log4net;
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using ZalnoBex.UI.Framework.Resources;
using Talrerio.Platform.Analytics;
using Talrerio.SXFiConnect.Utilities;
using GoogleAnalytics.Core;
using Microsoft.Win32;

namespace Talrerio.SXFiConnect.UI.Views
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private const string TrackerId = "UA-00000000-1";
        private const string TestTrackerId = "UA-00000000-2";

        public string userID;

        private const string AnalyticsCategoryUsage = "Usage";
        private const string AnalyticsActionApplicationLaunch = "Application Launch";

        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public string appTitle = "SXFi Control";
        public string appId = "SXFi Control";
        public string appLanguague = "en-US";
        public string appVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

        public string clientID = Guid.NewGuid().ToString();

        private bool crashHandled;

        private EventWaitHandle eventWaitHandle;

        private object handleCrashLock = new object();

        private Mutex mutex;

        public App()
        {
            SkinResourceDictionary.Skin = Skin.Dark;
            AppDomain.CurrentDomain.UnhandledException += AppCurrentDomainOnUnhandledException;
            Current.DispatcherUnhandledException += CurDispatcherOnUnhandledException;
        }

        private void GetUserID()
        {
            Platform.Cloud.TalrerioAccount.Instance.Token = Platform.Storage.UserManager.Instance.RegistrationInfo.GetAccessToken();
            if (String.IsNullOrEmpty(Platform.Cloud.TalrerioAccount.Instance.Token))
            {
                userID = null;
            }
            else
            {
                try
                {
                    if (System.Threading.Tasks.Task.Run(() => Platform.Cloud.TalrerioAccount.Instance.FetchUser()).Result)
                    {
                        userID = Platform.Cloud.TalrerioAccount.Instance.User.Email;
                    }
                    else
                    {
                        userID = null;
                    }
                }
                catch (Exception e)
                {
                    userID = null;
                }
               
                
            }
        }

        private void GetClientID()
        {
            // get UserID after sign in
            if (Platform.Storage.UserManager.Instance.RegistrationInfo.GetSignedInState())
            {
                clientID = null;
            }
        }

        public void InitializeGoogleAnalytics()
        {
            string trackerId = TestTrackerId;

#if DEBUG == false
            trackerId = TrackerId;
#endif

            GetClientID();
            GetUserID();

            var h = SystemParameters.PrimaryScreenHeight;
            var w = SystemParameters.PrimaryScreenWidth;

            var tracker = new GoogleAnalyticsTracker.TrackerConfig(appTitle, appId, "en-US", appVersion, clientID, userID, trackerId, new Dimensions((int)w, (int)h));
            try
            {
                GoogleAnalyticsTracker.Instance.Initialize(tracker);
            }
            catch(Exception e)
            {
                Logger.Error($"Error when initializing GoogleAnalyticsTracker, exception is {e}");
            }
            GoogleAnalyticsTracker.Instance.StartTracking();

            SendDailyAppUsageEvent();
        }

        public void SendDailyAppUsageEvent()
        {
            long usedLastTime = RegistryUtils.GetCurrentUserRegistryKey(appId, "", "LastUsed", 0);
            long dayAfterLast = 0;
            try
            {
                if(usedLastTime != 0)
                {
                    DateTime usedTime = DateTime.FromBinary(usedLastTime);
                    double daysBetween = Math.Ceiling((DateTime.Now - usedTime).TotalDays);
                    dayAfterLast = Convert.ToInt64(daysBetween);
                }
                Logger.Info("Last used since " + dayAfterLast + " days ago");
            }
            catch
            {
            }

            GoogleAnalyticsTracker.Instance.SendEvent(AnalyticsCategoryUsage, AnalyticsActionApplicationLaunch, appId, dayAfterLast);
        }

        private void CurDispatcherOnUnhandledException(object sender,
            System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            Logger.Error($"Unhandled exception has occurred in current dispatcher, exception is {e?.Exception}");
            Logger.Error($"InnerException is {e?.Exception?.InnerException?.ToString()}");
            Logger.Error($"StackTrace is {e?.Exception?.StackTrace?.ToString()}");
            HandleCrash(e?.Exception?.ToString());
        }

        private static string GetSystemInfo()
        {
            return new StringBuilder()
                .Append($"App version is {Assembly.GetExecutingAssembly().GetName().Version}, \n")
                .Append($"App directory is {Environment.CurrentDirectory}, \n")
                .Append($"OS version is {Environment.OSVersion}, \n")
                .Append($"Is 64 bit OS? {Environment.Is64BitOperatingSystem}, \n")
                .Append($".Net version is {Environment.Version}")
                .ToString();
        }

        private void HandleCrash(string description)
        {
            lock (handleCrashLock)
            {
                if (!crashHandled)
                {
                    crashHandled = true;
                    GoogleAnalyticsTracker.Instance.SendException(description ?? "Unknown exception", true);
                }
            }
        }

        private void AppCurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Logger.Error($"Unhandled exception has occurred in app current domain, exception is {e?.ExceptionObject}");
            Logger.Error($"InnerException is {((Exception)e?.ExceptionObject)?.InnerException?.ToString()}");
            Logger.Error($"StackTrace is {((Exception)e?.ExceptionObject)?.StackTrace?.ToString()}");
            HandleCrash(e?.ExceptionObject?.ToString());
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            Logger.Info("Application_Startup");
            Logger.Info("Application and system info is: " + GetSystemInfo());

            InitializeGoogleAnalytics();

            bool createdNew;
            mutex = new Mutex(true, "{BC02315A-70AA-46B1-9726-C9A132E8C5F9}", out createdNew);
            eventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset, "{1CBF4E5B-0C72-4A71-9220-11178F49EF89}");
            GC.KeepAlive(mutex);

            if (createdNew)
            {
                Current.MainWindow = new MainWindow();
                if (e.Args.Length > 0 && e.Args.Contains("/background"))
                {
                    if (Platform.Storage.UserManager.Instance.UserSettingsIO.GetAutoRun())
                    {
                        Current.MainWindow.Hide();
                    }
                    else
                    {
                        Shutdown();
                    }
                }
                else
                {
                    Current.MainWindow.Hide();
                }

                var waitForProgramActiveThread = new Thread(() =>
                {
                    while (eventWaitHandle.WaitOne())
                    {
                        Current.Dispatcher.BeginInvoke(() =>
                        {
                            ((MainWindow)Current.MainWindow).BringToForeground();
                        });
                    }
                });
                waitForProgramActiveThread.IsBackground = true;
                waitForProgramActiveThread.Start();
            }
            else
            {
                if (e.Args.Length == 0 || !e.Args.Contains("/background"))
                {
                    eventWaitHandle.Set();
                }
                Shutdown();
            }
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            Console.WriteLine("Application exit!");
            RegistryUtils.SetCurrentUserRegistryKey(appId, "", "LastUsed", DateTime.Now.ToBinary(), RegistryValueKind.QWord);
            GoogleAnalyticsTracker.Instance.StopTracking();
            GoogleAnalyticsTracker.Instance.ReleaseTracker();
        }
    }
}
