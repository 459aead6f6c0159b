using System.Runtime.CompilerServices;

namespace RedCheck.Security
{
    /// <summary>
    /// One resolver, and so one cache, per config.
    /// </summary>
    public static class UserRolesResolverFactory
    {
        private static readonly ConditionalWeakTable<UserRolesResolverConfig, UserRolesResolver> Resolvers =
            new ConditionalWeakTable<UserRolesResolverConfig, UserRolesResolver>();

        public static UserRolesResolver GetResolver(UserRolesResolverConfig config)
        {
            return Resolvers.GetValue(config, c => new UserRolesResolver(c));
        }

        /// <summary>
        /// Starts the background refresh of the config's cache when its option asks for one; does
        /// nothing otherwise or when it already runs.
        /// </summary>
        public static void RefreshAuthzCacheInBackgroundIfNeeded(UserRolesResolverConfig config)
        {
            if (config.UserAuthorizationCache == UserAuthorizationCacheOptions.CacheWithBackgroundRefresh)
                GetResolver(config).StartBackgroundRefresh();
        }
    }
}
