/*
 * Maps the platform ID of the OS this process runs on to an OVAL family name, grouping the four
 * Windows-style IDs under the Windows family.
 */
using System;
using Scap.Bridge.Extensions;
using Scap.Bridge.Oval;
using Scap.Bridge.Oval.Model;

namespace Scap.Probes.Collection.Misc
{
    internal class FamilyInfo : IFamilyInfo
    {
        public string GetPlatformString()
        {
            switch (Environment.OSVersion.Platform)
            {
                case PlatformID.Win32S:
                case PlatformID.Win32Windows:
                case PlatformID.Win32NT:
                case PlatformID.WinCE:
                    return FamilyEnumeration.Windows.GetNameOrDescription();
                case PlatformID.Unix:
                    return FamilyEnumeration.Unix.GetNameOrDescription();
                case PlatformID.MacOSX:
                    return FamilyEnumeration.Macos.GetNameOrDescription();
                // Any platform ID not listed above falls through to the undefined family.
                default:
                    return FamilyEnumeration.Undefined.GetNameOrDescription();
            }
        }
    }
}
