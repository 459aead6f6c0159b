/*
 * Describes how the agent is registered as a Windows service: it runs as LocalSystem, starts
 * automatically and depends on the WMI and Server services.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace Check.R.Agent.Utils
{
    /// <summary>
    /// RunInstaller(true) lets ManagedInstallerClass find and run this installer when the
    /// executable is installed or uninstalled.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            var processInstaller = new ServiceProcessInstaller
            {
                Account = ServiceAccount.LocalSystem
            };

            var serviceInstaller = new ServiceInstaller
            {
                DisplayName = "RedCheck Agent",
                Description = "RedCheck Scanning Engine.",
                ServiceName = "RedCheckAgent",
                StartType = ServiceStartMode.Automatic,
                ServicesDependedOn = new[]{"Winmgmt", "LanmanServer"}
            };

            Installers.Add(processInstaller);
            Installers.Add(serviceInstaller);
        }
    }
}
