/*
 * Registry root keys mapped to their predefined Win32 handle values, stored in a uint enum.
 */
namespace Scap.Probes.Collection.Registries
{
    internal enum BaseKey : uint
    {
        HKeyClassesRoot = 0x80000000,
        HKeyCurrentUser = 0x80000001,
        HKeyLocalMachine = 0x80000002,
        HKeyUsers = 0x80000003,
        HKeyCurrentConfig = 0x80000005,
        HKeyDynData = 0x80000006
    }
}
