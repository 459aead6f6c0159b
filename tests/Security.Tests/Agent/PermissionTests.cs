/*
 * Checks the permission demand for the agent role. The demand passes when the thread's current
 * principal holds the Administrators role, either bare or with the BUILTIN prefix, and throws
 * SecurityException otherwise. Each case builds a principal, installs it as
 * Thread.CurrentPrincipal for one Demand call, and then puts the previous principal back.
 */
using System;
using System.Security;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading;
using RedCheck.Security.Legacy;
using Xunit;

namespace Security.Tests.Agent
{
    /// <summary>
    /// CustomPrincipalPermission's Demand for the agent role (local group Administrators). Mono does
    /// not enforce the declarative attribute, so the permission is demanded directly. Names are
    /// unique, because the resolver caches groups by caller.
    /// </summary>
    public class PermissionTests
    {
        /// <summary>
        /// "generic" gives a GenericPrincipal with the group as its only role. "claims" gives a
        /// ClaimsPrincipal with a Name claim and a Role claim. Any other kind gives a principal
        /// whose identity name is empty, which GenericIdentity reports as not authenticated even
        /// though it holds the group.
        /// </summary>
        private static IPrincipal Principal(string kind, string group)
        {
            // The "N" format gives 32 hex digits with no hyphens, so each call yields a distinct
            // name.
            var name = "user-" + Guid.NewGuid().ToString("N");
            switch (kind)
            {
                case "generic":
                    return new GenericPrincipal(new GenericIdentity(name, "test"), new[] { group });
                case "claims":
                    return new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, name), new Claim(ClaimTypes.Role, group) }, "test"));
                default:
                    return new GenericPrincipal(new GenericIdentity(""), new[] { group });
            }
        }

        private static void Demand(IPrincipal principal)
        {
            // The previous principal is kept so the finally block can restore it even when Demand
            // throws. Otherwise a failing case would leave its test principal on the thread for
            // later tests.
            var old = Thread.CurrentPrincipal;
            Thread.CurrentPrincipal = principal;
            try
            {
                new CustomPrincipalPermission(RedCheckRoles.Agent, UserGroupCheckedSourceType.Local).Demand();
            }
            finally
            {
                Thread.CurrentPrincipal = old;
            }
        }

        [Theory]
        [InlineData("generic", "Administrators")]
        [InlineData("claims", @"BUILTIN\Administrators")]
        [InlineData("claims", "Administrators")]
        public void Demand_PrincipalInTheGroup_Passes(string kind, string group)
        {
            Demand(Principal(kind, group));
        }

        [Theory]
        [InlineData("generic", "Users")]
        [InlineData("claims", @"BUILTIN\Users")]
        [InlineData("claims", @"CORP\Administrators")]
        [InlineData("anonymous", "Administrators")]
        public void Demand_PrincipalOutsideTheGroup_Throws(string kind, string group)
        {
            // The rejected cases are Users, which is a different group, and CORP\Administrators,
            // which carries a domain prefix instead of BUILTIN. The last case has the right group
            // but an anonymous identity.
            Assert.Throws<SecurityException>(() => Demand(Principal(kind, group)));
        }
    }
}
