/*
 * Resolves an authenticated caller to group names, either directly or through a cache keyed by
 * authentication type and name. A missing or expired entry is resolved synchronously on the
 * calling thread, with retries in Resolve. StartBackgroundRefresh adds a timer that re-resolves
 * recently used entries and evicts idle ones. Callers and the timer thread share _cache.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading;
using NLog;

namespace RedCheck.Security
{
    /// <summary>
    /// Maps a caller to the names of its groups: "DOMAIN\name" for a Windows identity (BUILTIN or
    /// the machine name for local groups), the role names as given for other claims principals.
    /// Results are cached by caller as the config says.
    /// </summary>
    public class UserRolesResolver
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The principal is kept so the timer can resolve again without a caller. Expires is set at
        /// each resolve, and LastUsed is set on each GetGroups.
        /// </summary>
        private sealed class Entry
        {
            public IPrincipal Principal;
            public string[] Groups;
            public DateTime Expires;
            public DateTime LastUsed;
        }

        private readonly ConcurrentDictionary<string, Entry> _cache =
            new ConcurrentDictionary<string, Entry>(StringComparer.OrdinalIgnoreCase);
        private Timer _refreshTimer;

        public UserRolesResolverConfig Config { get; }

        internal UserRolesResolver(UserRolesResolverConfig config)
        {
            Config = config;
        }

        /// <summary>
        /// Empty for a null or unauthenticated principal.
        /// </summary>
        public IReadOnlyCollection<string> GetGroups(IPrincipal principal)
        {
            var identity = principal?.Identity;
            if (identity == null || !identity.IsAuthenticated || string.IsNullOrEmpty(identity.Name))
                return new string[0];

            // With caching off, every call resolves again.
            if (Config.UserAuthorizationCache == UserAuthorizationCacheOptions.None)
                return Resolve(principal);

            var key = identity.AuthenticationType + ":" + identity.Name;
            var now = DateTime.UtcNow;
            // Two callers missing at the same moment each resolve, and the last write wins. An
            // expired entry is replaced whole.
            if (!_cache.TryGetValue(key, out var entry) || entry.Expires <= now)
            {
                entry = new Entry { Principal = principal, Groups = Resolve(principal), Expires = now + Config.UserAuthorizationCacheLifetime };
                _cache[key] = entry;
            }

            entry.LastUsed = now;
            return entry.Groups;
        }

        /// <summary>
        /// Every half lifetime (at least a second), resolves again the callers used within the last
        /// lifetime, so their calls find fresh entries, and drops the rest.
        /// </summary>
        internal void StartBackgroundRefresh()
        {
            lock (_cache)
            {
                if (_refreshTimer != null)
                    return;
                // A lifetime of 10 minutes refreshes every 5 minutes, while a lifetime of 1 second
                // or zero is raised to a 1-second period. The first run comes one period after
                // start.
                var period = TimeSpan.FromTicks(Math.Max(Config.UserAuthorizationCacheLifetime.Ticks / 2, TimeSpan.TicksPerSecond));
                _refreshTimer = new Timer(_ => RefreshAll(), null, period, period);
            }
        }

        private void RefreshAll()
        {
            var now = DateTime.UtcNow;
            // Enumerating a ConcurrentDictionary while entries are removed or replaced does not
            // throw.
            foreach (var pair in _cache)
            {
                var old = pair.Value;
                try
                {
                    // An entry is idle once it has gone unused for longer than one lifetime, e.g.
                    // lifetime 600 s with last use 700 s ago. The replacement keeps the old
                    // LastUsed, so refreshing alone never keeps an entry alive.
                    if (old.LastUsed + Config.UserAuthorizationCacheLifetime < now)
                        _cache.TryRemove(pair.Key, out _);
                    else
                        _cache[pair.Key] = new Entry { Principal = old.Principal, Groups = Resolve(old.Principal), Expires = now + Config.UserAuthorizationCacheLifetime, LastUsed = old.LastUsed };
                }
                catch (Exception ex)
                {
                    // Resolve has already used its retries. Dropping the entry makes the next call
                    // resolve again itself.
                    Logger.Warn(ex, "Background refresh of the groups of {0} failed; the entry is dropped.", old.Principal.Identity.Name);
                    _cache.TryRemove(pair.Key, out _);
                }
            }
        }

        private string[] Resolve(IPrincipal principal)
        {
            // With 3 attempts, failures 1 and 2 are logged and retried at once, and the third
            // exception propagates. With 1 or fewer, the first failure propagates.
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    return ReadGroups(principal);
                }
                catch (Exception ex) when (attempt < Config.GroupCacheRefreshAttempts)
                {
                    Logger.Warn(ex, "Attempt {0} to resolve the groups of {1} failed.", attempt, principal.Identity.Name);
                }
            }
        }

        private static string[] ReadGroups(IPrincipal principal)
        {
            if (principal.Identity is WindowsIdentity windows)
            {
                // Translate with false leaves SIDs it cannot map as SecurityIdentifier, which
                // OfType drops. Null Groups gives an empty result.
                return windows.Groups?.Translate(typeof(NTAccount), false)
                           .OfType<NTAccount>().Select(a => a.Value).ToArray()
                       ?? new string[0];
            }

            // Role claims are gathered from every identity and deduplicated. A principal that is
            // not a ClaimsPrincipal gives no groups.
            return (principal as ClaimsPrincipal)?.Identities
                       .SelectMany(i => i.FindAll(i.RoleClaimType)).Select(c => c.Value).Distinct().ToArray()
                   ?? new string[0];
        }
    }
}
