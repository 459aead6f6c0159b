/*
 * Registers or removes the service by running the assembly's installers on its own executable,
 * reporting success as a bool.
 */
using System.Configuration.Install;
using System.Reflection;

namespace Check.R.Agent.Utils
{
    public class ServiceInstallerUtility
    {
        private static readonly string ExePath = Assembly.GetExecutingAssembly().Location;

        public static bool Install()
        {
            try
            {
                ManagedInstallerClass.InstallHelper(new[] { ExePath });
            }
            catch
            {
                // Any exception becomes false and its details are discarded, so Program can only
                // print a generic failure.
                return false;
            }

            return true;
        }

        public static bool Uninstall()
        {
            try
            {
                ManagedInstallerClass.InstallHelper(new[] { "/u", ExePath });
            }
            catch
            {
                return false;
            }

            return true;
        }
    }
}
