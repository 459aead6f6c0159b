using System;

namespace RedCheck.Security
{
    /// <summary>
    /// How the groups resolved for a caller are kept. The values are those of the registry setting
    /// UserAuthorizationCacheOptions.
    /// </summary>
    public enum UserAuthorizationCacheOptions
    {
        /// <summary>Groups are resolved on every call.</summary>
        None = 0,
        /// <summary>Resolved groups are kept for the cache lifetime.</summary>
        Cache = 1,
        /// <summary>As Cache, and a background timer resolves the callers in use again.</summary>
        CacheWithBackgroundRefresh = 2
    }

    /// <summary>
    /// Settings of the role resolver. Global is the one the agent configures at start and its
    /// permission checks use.
    /// </summary>
    public class UserRolesResolverConfig
    {
        public static UserRolesResolverConfig Global { get; } = new UserRolesResolverConfig();

        public UserAuthorizationCacheOptions UserAuthorizationCache { get; private set; } = UserAuthorizationCacheOptions.Cache;
        public TimeSpan UserAuthorizationCacheLifetime { get; private set; } = TimeSpan.FromMinutes(10);
        /// <summary>
        /// How many times a failing group resolution is tried before its error is given up on.
        /// </summary>
        public int GroupCacheRefreshAttempts { get; private set; } = 3;

        public void SetUserAuthorizationCache(UserAuthorizationCacheOptions options)
        {
            if (!Enum.IsDefined(typeof(UserAuthorizationCacheOptions), options))
                throw new ArgumentOutOfRangeException(nameof(options), options, "Unknown cache option.");
            UserAuthorizationCache = options;
        }

        public void SetUserAuthorizationCacheLifetime(TimeSpan lifetime)
        {
            if (lifetime <= TimeSpan.Zero)
                throw new ArgumentOutOfRangeException(nameof(lifetime), lifetime, "The lifetime must be positive.");
            UserAuthorizationCacheLifetime = lifetime;
        }

        public void SetGroupCacheRefreshAttempts(int attempts)
        {
            if (attempts < 1)
                throw new ArgumentOutOfRangeException(nameof(attempts), attempts, "At least one attempt is needed.");
            GroupCacheRefreshAttempts = attempts;
        }

        public override string ToString()
        {
            return $"UserRolesResolverConfig: UserAuthorizationCache = {UserAuthorizationCache}, " +
                   $"UserAuthorizationCacheLifetime = {UserAuthorizationCacheLifetime}, " +
                   $"GroupCacheRefreshAttempts = {GroupCacheRefreshAttempts}.";
        }
    }
}
