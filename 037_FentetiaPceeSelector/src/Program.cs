using System;
using System.Linq;
using System.Windows;
using Fentetia.Pcee.Common;

namespace Fentetia.Pcee.Selector
{
    /// <summary>
    /// This is how PCEE starts.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The unique name of this instance
        /// </summary>
        /// <remarks>Don't localize this value.</remarks>
        private const string UniqueInstanceName =
            "Fentetia_{98F592EA-54FA-4B97-80D8-26E8E1139B30}";

        /// <summary>
        /// The switch used to start the program with no visible UI.
        /// </summary>
        /// <remarks>Don't localize this value.</remarks>
        private const string AutoStartSwitch = "-autostart";

        /// <summary>
        /// This is how PCEE starts.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            // Runs before the single-instance check, so every launch does this, including one that
            // only forwards its arguments.
            ProgramHelper.ForceRevertFromDemoMode();
            ProgramHelper.InitializeCultures();

            // The name must stay fixed, or separate launches would not find each other.
            using (var singleInstance = new SingleInstance(UniqueInstanceName, true))
            {
                if (singleInstance.IsFirstInstance)
                {
                    // Handles arguments forwarded by later launches after this one has started
                    // listening.
                    singleInstance.ReceiveArgumentsCompleted +=
                        (s, e) => ProcessArguments(e.Arguments);

                    var app = new App();
                    // Startup handlers run in order: this launch's own arguments first, then
                    // listening for others. Startup is raised only if App's checks pass.
                    app.Startup += (s, e) => ProcessArguments(args);
                    app.Startup += (s, e) => singleInstance.ListenForArguments();
                    app.Run();
                }
                else
                {
                    singleInstance.SendArgumentsToFirstInstance(args);
                }
            }
        }

        /// <summary>
        /// Load or unload necessary features according to command line arguments
        /// </summary>
        /// <param name="args">
        /// Command line arguments (or passed from another instance)
        /// </param>
        private static void ProcessArguments(string[] args)
        {
            if (args == null)
                return;

            // If the program is started without the autostart switch we show the main
            // window. In most cases we would only show the window when we are
            // receiving the arguments from another instance, but the autostart switch
            // may be present anytime the program is launched.
            if (!args.Any(x =>
                string.Compare(x, AutoStartSwitch, StringComparison.InvariantCultureIgnoreCase) == 0))
            {
                var app = Application.Current as App;

                if (app != null)
                {
                    // Queues the opening on the UI dispatcher. app.Model is read now, and it is
                    // already set because Startup is raised only after it is created.
                    app.Dispatcher.BeginInvoke(new Action(app.Model.OpenSelector));
                }
            }
        }
    }
}
