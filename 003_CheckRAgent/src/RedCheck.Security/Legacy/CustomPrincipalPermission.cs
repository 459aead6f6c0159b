/*
 * Declares a code-access permission whose attribute form yields either an unrestricted permission
 * or one (role, source) pair. Demand resolves the groups of Thread.CurrentPrincipal once through
 * the global resolver, then passes if any pair matches. The set operations (Copy, Intersect,
 * Union, IsSubsetOf) treat the permission as a set of pairs, with the unrestricted flag standing
 * for everything. ToXml and FromXml round-trip the same flag and pairs, and Cast admits only null
 * or this same type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Security.Permissions;
using System.Threading;
using NLog;

namespace RedCheck.Security.Legacy
{
    /// <summary>
    /// Declarative form of CustomPrincipalPermission. The .NET Framework demands it when the method
    /// is entered; Mono does not enforce declarative security.
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true, Inherited = false)]
    public sealed class CustomPrincipalPermissionAttribute : CodeAccessSecurityAttribute
    {
        public CustomPrincipalPermissionAttribute(SecurityAction action) : base(action)
        {
        }

        public RedCheckRoles RChRole { get; set; }
        public UserGroupCheckedSourceType CheckedSource { get; set; }

        /// <summary>
        /// Unrestricted, inherited from the base attribute, overrides RChRole and CheckedSource.
        /// Leaving both unset gives the enums' zero values, Agent and Local.
        /// </summary>
        public override IPermission CreatePermission()
        {
            return Unrestricted
                ? new CustomPrincipalPermission(PermissionState.Unrestricted)
                : new CustomPrincipalPermission(RChRole, CheckedSource);
        }
    }

    /// <summary>
    /// Like PrincipalPermission, but for RedCheck roles: Demand lets Thread.CurrentPrincipal through
    /// when the global resolver finds it in the group of one of the demanded roles, in that role's
    /// source, and throws SecurityException otherwise. Unrestricted lets everyone through. An
    /// unauthenticated principal is always refused.
    /// </summary>
    [Serializable]
    public sealed class CustomPrincipalPermission : IPermission, IUnrestrictedPermission
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Demand indexes this map directly, so every role that can be demanded needs an entry
        /// here.
        /// </summary>
        private static readonly Dictionary<RedCheckRoles, string> RoleGroups = new Dictionary<RedCheckRoles, string>
        {
            { RedCheckRoles.Agent, "Administrators" }
        };

        /// <summary>
        /// Not readonly because FromXml rewrites it in place.
        /// </summary>
        private bool _unrestricted;
        /// <summary>
        /// Demand passes if the caller meets any one pair, and the set drops duplicate pairs added
        /// by Union.
        /// </summary>
        private readonly HashSet<(RedCheckRoles Role, UserGroupCheckedSourceType Source)> _ids =
            new HashSet<(RedCheckRoles Role, UserGroupCheckedSourceType Source)>();

        /// <summary>
        /// PermissionState.None gives an empty pair set, which Demand always refuses, because no
        /// pair can match.
        /// </summary>
        public CustomPrincipalPermission(PermissionState state)
        {
            _unrestricted = state == PermissionState.Unrestricted;
        }

        public CustomPrincipalPermission(RedCheckRoles role, UserGroupCheckedSourceType source)
        {
            _ids.Add((role, source));
        }

        /// <summary>
        /// Used by Copy, Intersect and Union. UnionWith copies the pairs into this instance's own
        /// set, so two permissions never share one.
        /// </summary>
        private CustomPrincipalPermission(bool unrestricted, IEnumerable<(RedCheckRoles, UserGroupCheckedSourceType)> ids)
        {
            _unrestricted = unrestricted;
            _ids.UnionWith(ids);
        }

        public void Demand()
        {
            if (_unrestricted)
                return;

            var principal = Thread.CurrentPrincipal;
            // Groups are resolved once here and reused for every pair, so the resolver cache is
            // consulted a single time per demand.
            var groups = UserRolesResolverFactory.GetResolver(UserRolesResolverConfig.Global).GetGroups(principal);
            foreach (var id in _ids)
            {
                // A principal whose groups cannot be listed (Mono's GenericPrincipal carries no role
                // claims) is asked directly; its unqualified role names count as local groups.
                if (groups.Any(g => IsGroupOf(g, RoleGroups[id.Role], id.Source))
                    || (groups.Count == 0 && id.Source == UserGroupCheckedSourceType.Local
                        && principal?.Identity?.IsAuthenticated == true && principal.IsInRole(RoleGroups[id.Role])))
                {
                    // Identity is non-null here, because the resolver returns no groups for a
                    // principal without one, and the fallback checks it explicitly.
                    Logger.Debug("Role {0} granted to \"{1}\".", id.Role, principal.Identity.Name);
                    return;
                }
            }

            // For the single Agent/Local pair this reads: Local group "Administrators" (role
            // Agent).
            var demanded = string.Join(" or ", _ids.Select(id => $"{id.Source} group \"{RoleGroups[id.Role]}\" (role {id.Role})"));
            Logger.Warn("Access denied to \"{0}\": not in {1}.", principal?.Identity?.Name, demanded);
            throw new SecurityException($"Request for principal permission failed: \"{principal?.Identity?.Name}\" is not in {demanded}.");
        }

        /// <summary>
        /// True when account ("DOMAIN\name" or "name") is the group in the given source.
        /// </summary>
        private static bool IsGroupOf(string account, string group, UserGroupCheckedSourceType source)
        {
            var slash = account.IndexOf('\\');
            var domain = slash < 0 ? string.Empty : account.Substring(0, slash);
            // Account "BUILTIN\Administrators" or "Administrators" counts as local and matches
            // only a Local pair, while "DOMAIN\Administrators" (any domain other than the machine
            // name) matches only a Domain pair.
            var local = domain.Length == 0
                        || string.Equals(domain, "BUILTIN", StringComparison.OrdinalIgnoreCase)
                        || string.Equals(domain, Environment.MachineName, StringComparison.OrdinalIgnoreCase);
            // With no backslash, slash is -1, so Substring(0) compares the whole account name.
            return string.Equals(account.Substring(slash + 1), group, StringComparison.OrdinalIgnoreCase)
                   && local == (source == UserGroupCheckedSourceType.Local);
        }

        public bool IsUnrestricted() => _unrestricted;

        public IPermission Copy() => new CustomPrincipalPermission(_unrestricted, _ids);

        public IPermission Intersect(IPermission target)
        {
            var other = Cast(target);
            if (other == null)
                return null;
            // Unrestricted is the set of everything, so its intersection is the other side. An
            // empty intersection returns null, which stands for the empty permission.
            if (_unrestricted)
                return other.Copy();
            if (other._unrestricted)
                return Copy();
            var ids = _ids.Intersect(other._ids).ToList();
            return ids.Count == 0 ? null : new CustomPrincipalPermission(false, ids);
        }

        public IPermission Union(IPermission target)
        {
            var other = Cast(target);
            // Null is the empty permission, so a union with it is a plain copy.
            if (other == null)
                return Copy();
            return new CustomPrincipalPermission(_unrestricted || other._unrestricted, _ids.Union(other._ids));
        }

        public bool IsSubsetOf(IPermission target)
        {
            var other = Cast(target);
            // Only a restricted permission with no pairs is a subset of the empty one.
            if (other == null)
                return !_unrestricted && _ids.Count == 0;
            // An unrestricted permission is a subset only of another unrestricted one.
            return other._unrestricted || (!_unrestricted && _ids.IsSubsetOf(other._ids));
        }

        public SecurityElement ToXml()
        {
            var element = new SecurityElement("IPermission");
            element.AddAttribute("class", GetType().AssemblyQualifiedName.Replace('"', '\''));
            element.AddAttribute("version", "1");
            // Unrestricted is written only when set, and each pair becomes one Identity child
            // holding enum names, which FromXml parses back.
            if (_unrestricted)
                element.AddAttribute("Unrestricted", "true");
            foreach (var id in _ids)
            {
                var child = new SecurityElement("Identity");
                child.AddAttribute("Role", id.Role.ToString());
                child.AddAttribute("Source", id.Source.ToString());
                element.AddChild(child);
            }
            return element;
        }

        /// <summary>
        /// Reads what ToXml writes. The instance is replaced in place, as IPermission requires.
        /// </summary>
        public void FromXml(SecurityElement e)
        {
            if (e == null)
                throw new ArgumentNullException(nameof(e));
            // A missing attribute reads as null and so as restricted.
            _unrestricted = string.Equals(e.Attribute("Unrestricted"), "true", StringComparison.OrdinalIgnoreCase);
            _ids.Clear();
            // Children is null for an element with no children, hence the empty list. Enum.Parse
            // throws on a missing or unknown Role or Source.
            foreach (SecurityElement child in e.Children ?? new System.Collections.ArrayList())
            {
                _ids.Add(((RedCheckRoles)Enum.Parse(typeof(RedCheckRoles), child.Attribute("Role")),
                    (UserGroupCheckedSourceType)Enum.Parse(typeof(UserGroupCheckedSourceType), child.Attribute("Source"))));
            }
        }

        private static CustomPrincipalPermission Cast(IPermission target)
        {
            // Mixing with any other permission type throws instead of being treated as empty.
            if (target == null || target is CustomPrincipalPermission)
                return (CustomPrincipalPermission)target;
            throw new ArgumentException($"Target must be a {nameof(CustomPrincipalPermission)}.", nameof(target));
        }
    }
}
