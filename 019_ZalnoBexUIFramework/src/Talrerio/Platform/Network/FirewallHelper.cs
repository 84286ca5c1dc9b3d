/*
 * Checks and grants Windows Firewall authorization for a program path through the firewall's COM
 * manager, reached by late binding with dynamic. Both public methods start from the current
 * profile's authorized-applications collection. When a needed ProgID is not registered,
 * HasAuthorization answers false and GrantAuthorization does nothing. Errors raised inside their
 * try blocks are logged rather than thrown.
 */
using System;
using System.Reflection;
using log4net;

namespace Talrerio.Platform.Network
{
    /// <summary>
    /// Lists a program among the Windows Firewall's authorized applications through its COM
    /// manager (HNetCfg.FwMgr). Where that manager is missing or refuses, nothing is authorized.
    /// </summary>
    public class FirewallHelper
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static FirewallHelper Instance { get; } = new FirewallHelper();

        private FirewallHelper() { }

        private static dynamic GetAuthorizedApplications()
        {
            // Passing false makes an unregistered ProgID return null instead of throwing, so the
            // null-conditional chain below returns null quietly.
            Type managerType = Type.GetTypeFromProgID("HNetCfg.FwMgr", false);
            dynamic manager = managerType == null ? null : Activator.CreateInstance(managerType);
            return manager?.LocalPolicy.CurrentProfile.AuthorizedApplications;
        }

        public bool HasAuthorization(string applicationFullPath)
        {
            try
            {
                dynamic applications = GetAuthorizedApplications();
                if (applications == null)
                {
                    return false;
                }
                foreach (dynamic application in applications)
                {
                    // Paths match case-insensitively, so "C:\App\a.exe" and "c:\app\A.EXE" are one
                    // entry.
                    if (string.Equals((string)application.ProcessImageFileName, applicationFullPath, StringComparison.OrdinalIgnoreCase))
                    {
                        // The first matching entry decides the answer, so a program that is listed
                        // but disabled gives false.
                        return (bool)application.Enabled;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error("Cannot read the firewall's authorized applications", e);
            }
            return false;
        }

        public void GrantAuthorization(string applicationFullPath, string appName)
        {
            try
            {
                dynamic applications = GetAuthorizedApplications();
                Type applicationType = Type.GetTypeFromProgID("HNetCfg.FwAuthorizedApplication", false);
                if (applications == null || applicationType == null)
                {
                    return;
                }
                dynamic application = Activator.CreateInstance(applicationType);
                application.Name = appName;
                application.ProcessImageFileName = applicationFullPath;
                // The new entry is enabled before it is added, so it takes effect as soon as Add
                // succeeds.
                application.Enabled = true;
                applications.Add(application);
            }
            catch (Exception e)
            {
                Logger.Error("Cannot authorize " + applicationFullPath + " in the firewall", e);
            }
        }
    }
}
