using System;
using System.Runtime.InteropServices;

namespace Scap.Bridge.Extensions
{
    public static class InteropExtensions
    {
        /// <summary>
        /// Reads count structures of the type laid out one after another from unmanaged memory.
        /// </summary>
        public static Array PtrToStructureArray(this IntPtr ptr, Type type, int count)
        {
            var result = Array.CreateInstance(type, count);
            var size = Marshal.SizeOf(type);
            for (var i = 0; i < count; i++)
                result.SetValue(Marshal.PtrToStructure(ptr + i * size, type), i);
            return result;
        }

        /// <summary>
        /// Copies the structures into a new block of unmanaged memory (Marshal.AllocHGlobal; the
        /// caller frees it with Marshal.FreeHGlobal).
        /// </summary>
        public static IntPtr StructureArrayToPtr(this Array array, Type type)
        {
            var size = Marshal.SizeOf(type);
            var ptr = Marshal.AllocHGlobal(size * Math.Max(array.Length, 1));
            for (var i = 0; i < array.Length; i++)
                Marshal.StructureToPtr(array.GetValue(i), ptr + i * size, false);
            return ptr;
        }
    }
}
