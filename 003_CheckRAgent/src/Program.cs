/*
 * Entry point that installs or uninstalls the Windows service when given a single switch.
 * Otherwise it hosts the agent, in console mode when run interactively and under the service
 * control manager when not.
 */
using Check.R.Agent.Utils;
using Check.R.Shared.Utils;
using NLog;
using System;
using System.Reflection;
using System.ServiceModel.Description;
using System.ServiceProcess;

namespace Check.R.Agent
{
    class Program
    {
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        static void Main(string[] args)
        {
            // Handle all non-handled exceptions
            AppDomain.CurrentDomain.UnhandledException += (s, e) => { Logger.Fatal(e.ExceptionObject); };

            Logger.Info($"Start Agent. Software version: {Assembly.GetExecutingAssembly().GetName().Version}.");
            Logger.Info(AppHelper.GetOsInformation());

            // Only a lone argument of at least two characters starting with '-' or '/' is treated
            // as a switch; anything else, including several arguments, falls through and starts
            // the agent.
            if (args != null && args.Length == 1)
            {
                if (args[0].Length > 1)
                {
                    if (args[0][0] == '-' || args[0][0] == '/')
                    {
                        // Switches are matched case-insensitively after the prefix is dropped, so
                        // "/Install" and "-i" both install.
                        switch (args[0].Substring(1).ToLower())
                        {
                            case "install":
                            case "i":
                                if (!ServiceInstallerUtility.Install())
                                    Console.WriteLine("Failed to install Windows Service.");
                                return;
                            case "uninstall":
                            case "u":
                                if (!ServiceInstallerUtility.Uninstall())
                                    Console.WriteLine("Failed to uninstall Windows Service.");
                                return;
                            default:
                                Console.WriteLine("Unrecognized parameters.");
                                return;
                        }
                    }
                }
            }

            var svc = new WindowsSvc();
            // Interactive launches run the service in the foreground, so it can be used from a
            // console without being registered.
            if (Environment.UserInteractive)
            {
                // Ctrl+C stops the host through the same path as the service's own stop.
                Console.CancelKeyPress += (s, e) =>
                {
                    svc.SvcStop();
                };

                svc.SvcStart();

                Console.WriteLine();
                foreach (var uriBase in svc.AgentHost.BaseAddresses)
                {
                    Console.WriteLine("Service address: {0}\n", uriBase);
                }

                foreach (ServiceEndpoint endpoint in svc.AgentHost.Endpoints)
                {
                    Console.WriteLine("Endpoints: {0}", endpoint.Address);
                }
                Console.WriteLine("\nPress <Enter> to stop service.\n");
                Console.ReadLine();

                svc.SvcStop();
            }
            else
            {
                // Under the service control manager, Run blocks and dispatches start and stop
                // requests to OnStart and OnStop.
                ServiceBase.Run(svc);
            }
        }
    }
}
