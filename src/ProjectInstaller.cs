using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace PelvaRix
{
    /// <summary>
    /// Installer classes of this executable, run by buttonservice_Click through
    /// ManagedInstallerClass.InstallHelper: the update service UpdateinterfacePelvaRix, whose
    /// command line carries /service so that the service manager starts Main's service branch.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            Installers.Add(new ServiceProcessInstaller { Account = ServiceAccount.LocalSystem });
            Installers.Add(new ServiceInstaller { ServiceName = "UpdateinterfacePelvaRix", StartType = ServiceStartMode.Automatic });
        }

        protected override void OnBeforeInstall(IDictionary savedState)
        {
            Context.Parameters["assemblypath"] = "\"" + Context.Parameters["assemblypath"] + "\" /service";
            base.OnBeforeInstall(savedState);
        }
    }
}
