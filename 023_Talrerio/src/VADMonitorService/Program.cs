/*
 * Entry point for the service executable. With no arguments, it hands control to the service
 * control manager and runs VADMonitorService. With exactly "/install" it installs the service from
 * this assembly and then starts it, and with "/uninstall" it stops the service and then uninstalls
 * it. Any other argument, or more than one argument, does nothing. Each step first checks whether
 * the service is installed, which it learns by asking for the service's status.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.ServiceProcess;

namespace Talrerio.VADMonitorService {
    internal static class Program {
        /// <summary>
        /// Lookups by this name find the service only if it matches the name that the installer
        /// registers.
        /// </summary>
        internal static string SERVICE_NAME = "Talrerio.VADMonitorService";

        static void Main(string[] args)
        {
            if (args.Length == 0) {
                ServiceBase.Run(new ServiceBase[] { new VADMonitorService() });
            } else if (args.Length == 1) {
                // Matching is exact and case-sensitive, so "/Install" is ignored.
                switch (args[0]) {
                case "/install":
                    InstallService();
                    StartService();
                    break;
                case "/uninstall":
                    // Stopping first means the service is no longer running when its registration
                    // is removed.
                    StopService();
                    UninstallService();
                    break;
                }
            }
        }

        private static bool IsInstalled()
        {
            using (ServiceController controller =
                new ServiceController(SERVICE_NAME)) {
                try {
                    // Reading Status throws when no service has this name, and that exception is
                    // the test for installation.
                    var _ = controller.Status;
                } catch {
                    return false;
                }

                return true;
            }
        }

        private static bool IsRunning()
        {
            using (ServiceController controller =
            new ServiceController(SERVICE_NAME)) {
                if (!IsInstalled()) {
                    return false;
                }

                return (controller.Status == ServiceControllerStatus.Running);
            }
        }

        private static AssemblyInstaller GetInstaller()
        {
            // Runs whatever installers the assembly containing ProjectInstaller defines, with no
            // command-line options.
            AssemblyInstaller installer = new AssemblyInstaller(
        typeof(ProjectInstaller).Assembly, null);
            // Gives each install or uninstall a fresh install context.
            installer.UseNewContext = true;
            return installer;
        }

        private static void InstallService()
        {
            if (IsInstalled()) return;

            try {
                using (AssemblyInstaller installer = GetInstaller()) {
                    // The same state dictionary goes to every step, so Commit and Rollback see
                    // what Install recorded.
                    IDictionary state = new Hashtable();
                    try {
                        installer.Install(state);
                        installer.Commit(state);
                    } catch {
                        try {
                            // A failure in Rollback itself is swallowed, so the original install
                            // error is the one rethrown.
                            installer.Rollback(state);
                        } catch { }
                        throw;
                    }
                }
            } catch {
                throw;
            }
        }

        private static void UninstallService()
        {
            if (!IsInstalled()) return;
            try {
                using (AssemblyInstaller installer = GetInstaller()) {
                    IDictionary state = new Hashtable();
                    try {
                        installer.Uninstall(state);
                    } catch {
                        throw;
                    }
                }
            } catch {
                throw;
            }
        }

        private static void StartService()
        {
            if (!IsInstalled()) return;

            using (ServiceController controller =
            new ServiceController(SERVICE_NAME)) {
                try {
                    if (controller.Status != ServiceControllerStatus.Running) {
                        controller.Start();
                        // WaitForStatus throws a timeout exception if the service isn't running
                        // within 10 seconds, and /install then fails after the install has already
                        // completed.
                        controller.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(10));
                    }
                } catch {
                    throw;
                }
            }
        }

        private static void StopService()
        {
            if (!IsInstalled()) return;

            using (ServiceController controller =
            new ServiceController(SERVICE_NAME)) {
                try {
                    if (controller.Status != ServiceControllerStatus.Stopped) {
                        controller.Stop();
                        // Same 10-second limit; a timeout here throws before UninstallService
                        // runs.
                        controller.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(10));
                    }
                } catch {
                    throw;
                }
            }
        }
    }
}
