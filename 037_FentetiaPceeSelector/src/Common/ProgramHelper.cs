using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Markup;
using Fentetia.Interop;

namespace Fentetia.Pcee.Common
{
    /// <summary>
    /// Start and exit steps of the program.
    /// </summary>
    public static class ProgramHelper
    {
        /// <summary>The oldest engine the program works with.</summary>
        private static readonly Version MinimumEngineVersion = new Version(2, 0);

        /// <summary>
        /// Takes the engine out of demo mode, in which a demo application that ended abnormally may have left it.
        /// </summary>
        public static void ForceRevertFromDemoMode()
        {
            using (var engine = new FentetiaEngine())
                engine.DemoMode = false;
        }

        /// <summary>
        /// Makes WPF format values in the user's culture rather than en-US.
        /// </summary>
        public static void InitializeCultures()
        {
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
                new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
        }

        /// <summary>
        /// Connects to the engine and checks its version.
        /// </summary>
        /// <returns>The gateway, or null after telling the user and exiting when the engine is missing or too old.</returns>
        public static FentetiaGateway InitializeAndVerifyVersion()
        {
            try
            {
                var gateway = new FentetiaGateway();
                if (gateway.EngineVersion >= MinimumEngineVersion)
                    return gateway;
                gateway.Dispose();
            }
            catch (COMException)
            {
            }

            MessageBox.Show(Properties.Resources.IDS_ERROR_02, "Fentetia Digital Plus Home Theater",
                MessageBoxButton.OK, MessageBoxImage.Hand);
            Exit(ExitCode.Error);
            return null;
        }

        public static void Exit(ExitCode code)
        {
            Application.Current.Shutdown((int)code);
        }
    }
}
