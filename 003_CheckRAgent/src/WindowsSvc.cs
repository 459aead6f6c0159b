/*
 * Runs the agent host as a Windows service. Start loads authorization cache settings from the
 * registry into the global resolver configuration, triggers a background cache refresh if needed,
 * then opens the host; stop closes it. The console mode in Program uses the same start and stop
 * methods.
 */
using Check.R.Agent.Code;
using NLog;
using NLog.Fluent;
using RedCheck.Security;
using System;
using System.IO;
using System.ServiceProcess;
using RegistryRedCheckSecurityConfig = Check.R.Shared.RegistryRedCheckSecurityConfig;

namespace Check.R.Agent
{
    class WindowsSvc : ServiceBase
    {
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Set only by SvcStart; Program reads its addresses and endpoints after starting in
        /// console mode.
        /// </summary>
        public AgentHost AgentHost { get; private set; }

        public void SvcStart()
        {
            // Services start with the system directory as their current directory, so this makes
            // relative paths resolve against the executable's folder.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

            RegistryRedCheckSecurityConfig.RegistryUserRolesResolverConfig cfg =
                RegistryRedCheckSecurityConfig.GetUserRolesResolverConfig(
                    @"HKEY_LOCAL_MACHINE\SOFTWARE\LORMENEX-SOFT\RedCheckAgent");

            // Each registry setting is optional and replaces the global default only when present.
            // They are applied before the background refresh below, which receives the global
            // configuration.
            if (cfg.UserAuthorizationCacheOptions is { } opt)
            {
                UserRolesResolverConfig.Global.SetUserAuthorizationCache((UserAuthorizationCacheOptions)opt);
            }

            if (cfg.UserAuthorizationCacheLifetimeSec is { } sec)
            {
                UserRolesResolverConfig.Global.SetUserAuthorizationCacheLifetime(
                    TimeSpan.FromSeconds(sec));
            }

            if (cfg.UserAuthorizationGroupCacheRefreshAttempts is { } attempts)
            {
                UserRolesResolverConfig.Global.SetGroupCacheRefreshAttempts(attempts);
            }

            Logger.Debug(UserRolesResolverConfig.Global);

            UserRolesResolverFactory.RefreshAuthzCacheInBackgroundIfNeeded(UserRolesResolverConfig.Global);

            AgentHost = new AgentHost();
            AgentHost.Open();
        }

        public void SvcStop()
        {
            AgentHost.Close();
        }

        protected override void OnStart( string[] args )
        {
            try
            {
                SvcStart();
            }
            catch ( Exception ex )
            {
                Logger.Fatal( ex, @"Could not start the service due to unknown error." );
                // Rethrowing after logging lets the service control manager see the start as
                // failed.
                throw;
            }
        }

        protected override void OnStop()
        {
            try
            {
                SvcStop();
            }
            catch( Exception ex )
            {
                Logger.Fatal( ex, @"Could not stop the service due to unknown error." );
                throw;
            }
        }
    }
}
