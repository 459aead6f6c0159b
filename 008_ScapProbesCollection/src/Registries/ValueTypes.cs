/*
 * Registry value types with their Win32 REG_* numeric codes.
 */
namespace Scap.Probes.Collection.Registries
{
    internal enum ValueTypes : int
    {
        RegSz = 1,
        RegExpandSz = 2,
        RegBinary = 3,
        RegDword = 4,
        RegMultiSz = 7,
        RegQword = 11,
    }
}
