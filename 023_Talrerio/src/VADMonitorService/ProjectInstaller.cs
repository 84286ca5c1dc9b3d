using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace Talrerio.VADMonitorService {
    /// <summary>
    /// Registers the service (local system, automatic start) for Program's /install and /uninstall.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer {
        public ProjectInstaller()
        {
            Installers.Add(new ServiceProcessInstaller { Account = ServiceAccount.LocalSystem });
            Installers.Add(new ServiceInstaller {
                ServiceName = Program.SERVICE_NAME,
                StartType = ServiceStartMode.Automatic
            });
        }
    }
}
