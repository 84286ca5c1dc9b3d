using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using Fentetia.Interop;
using Fentetia.Pcee.Common;

namespace Fentetia.Pcee.Selector
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        /// <summary>
        /// The conflicting headphone install is recognised only when the master enables are exactly
        /// these two flags, optionally with MeVersionJoin. Any other extra flag lets startup
        /// continue.
        /// </summary>
        private const MasterEnables HeadphoneMasterEnables = MasterEnables.MeHeadphone | MasterEnables.MeHeadphone2Channel;
        private FentetiaGateway gateway;

        /// <summary>
        /// Initializes a new instance of the App class.
        /// </summary>
        public App()
        {
            InitializeComponent();
            FlowDirection direction = CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            // Stored under the key "FlowDirection" so XAML can lay out in the direction of the UI
            // culture.
            Resources.Add("FlowDirection", direction);
        }

        #region Protected Properties

        /// <summary>
        /// Gets the main view model.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1811:AvoidUncalledPrivateCode", Justification = "This is an appropriate exception to this rule.")]
        internal MainViewModel Model { get; private set; }

        #endregion

        #region event handling overrides

        /// <summary>
        /// Raises the Startup event.
        /// </summary>
        /// <param name="e">Data for the event</param>
        protected override void OnStartup(StartupEventArgs e)
        {
            // If either check fails, no model or tray icon is created and base.OnStartup is
            // skipped, so the Startup handlers added in Program never run.
            gateway = ProgramHelper.InitializeAndVerifyVersion();
            if (gateway != null && VerifiyMasterEnables())
            {
                // The tray utility has no main window, so closing the popup must not end the
                // process; only an explicit Shutdown does.
                ShutdownMode = ShutdownMode.OnExplicitShutdown;
                DispatcherUnhandledException += OnDispatcherUnhandledException;
                // Factories let the view model build a fresh popup each time the previous one has
                // closed and been dropped.
                Model = new MainViewModel(m => new SelectorViewDS1PC(m), m => new PceeNotificationAreaIcon(m), gateway);
                Model.ShowInTray();
                // Called last because it raises Startup, and the handlers in Program read Model.
                base.OnStartup(e);
            }
        }

        /// <summary>
        /// Handles exceptions not handled elsewhere on the dispatcher.
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">Event arguments</param>
        private void OnDispatcherUnhandledException(
            object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Only COM exceptions are marked handled. Any other exception still reaches the
            // default unhandled path.
            e.Handled = HandleException(e.Exception);
        }

        /// <summary>
        /// Interpret the exception
        /// </summary>
        /// <param name="ex">The exception to be interpreted</param>
        /// <returns>Whether the exception was handled or not</returns>
        public static bool HandleException(Exception ex)
        {
            if (ex as System.Runtime.InteropServices.COMException != null)
            {
                // A zero-size, unfocusable window gives the message box an owner, since the tray
                // app may have no visible window at that moment.
                Window win = new Window
                {
                    Width = 0,
                    Height = 0,
                    ShowInTaskbar = false,
                    WindowStyle = WindowStyle.None,
                    Focusable = false,
                    ResizeMode = ResizeMode.NoResize
                };
                win.Show();
                MessageBox.Show(win,
                    Pcee.Common.Properties.Resources.IDS_ERROR_02,
                    "Fentetia Digital Plus Home Theater",
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);
                win.Close();

                // Exits with the error code once the box is dismissed. Returning true stops the
                // dispatcher from rethrowing.
                Current.Shutdown((int)ExitCode.Error);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Raises the Exit event.
        /// </summary>
        /// <param name="e">Data for the event</param>
        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);

            if (gateway != null)
            {
                // Disposed after base.OnExit so Exit handlers can still use the gateway. Nulling
                // it makes a repeated call do nothing.
                gateway.Dispose();
                gateway = null;
            }
        }

        /// <summary>
        /// Verifies that Fentetia Headphone is not installed. If it is, an error
        /// message is displayed.
        /// </summary>
        /// <returns>True if the process should continue; False if the process should
        /// terminate.</returns>
        private bool VerifiyMasterEnables()
        {
            MasterEnables masterEnables;
            try
            {
                // Any failure to read the master enables is reported with the same error text and
                // ends with ExitCode.Error.
                masterEnables = gateway.GetTechnologyMasterEnables();
            }
            catch
            {
                MessageBox.Show(
                    Pcee.Common.Properties.Resources.IDS_ERROR_02,
                    "Fentetia Digital Plus Home Theater",
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);
                ProgramHelper.Exit(ExitCode.Error);
                return false;
            }

            if (masterEnables == HeadphoneMasterEnables ||
                masterEnables == (HeadphoneMasterEnables | MasterEnables.MeVersionJoin))
            {
                string message = string.Format(
                    CultureInfo.CurrentCulture,
                    Pcee.Common.Properties.Resources.IDS_ERROR_04,
                    "Fentetia Headphone",
                    "Fentetia Digital Plus Home Theater");
                MessageBox.Show(
                    message,
                    "Fentetia Digital Plus Home Theater",
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);
                // ActionCancelled, not Error, marks an exit caused by the conflicting install
                // rather than by a failure.
                ProgramHelper.Exit(ExitCode.ActionCancelled);
                return false;
            }

            return true;
        }

        #endregion
    }
}
