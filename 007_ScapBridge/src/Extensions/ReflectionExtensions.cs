using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Scap.Bridge.Extensions
{
    public static class ReflectionExtensions
    {
        /// <summary>
        /// The non-abstract classes of the assembly that implement the interface.
        /// </summary>
        public static IEnumerable<Type> GetAllTypesByInterface(this Assembly assembly, Type interfaceType)
        {
            return assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && interfaceType.IsAssignableFrom(t));
        }

        /// <summary>
        /// The first class of the assembly that implements the interface; throws when there is none.
        /// </summary>
        public static Type GetFirstTypeByInterface(this Assembly assembly, Type interfaceType)
        {
            var type = assembly.GetAllTypesByInterface(interfaceType).FirstOrDefault();
            if (type == null)
                throw new InvalidOperationException(string.Format("\"{0}\" implements no {1}.", assembly.GetName().Name, interfaceType.Name));
            return type;
        }
    }
}
