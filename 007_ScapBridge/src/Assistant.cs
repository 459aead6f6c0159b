using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Scap.Bridge.Oval.Model;
using Scap.Bridge.Oval.Model.Sc;

namespace Scap.Bridge
{
    /// <summary>
    /// Helpers shared by the engine and the probes.
    /// </summary>
    public static class Assistant
    {
        /// <summary>
        /// The folder documents are saved under: the current directory.
        /// </summary>
        public static string GetWorkingDirectory()
        {
            return Directory.GetCurrentDirectory();
        }

        /// <summary>
        /// One item with the given status and one message, e.g. to report an error of a probe.
        /// </summary>
        public static ItemType GenSpecificItem(string itemName, XNamespace ns, StatusEnumeration status, MessageLevelEnumeration level,
            string message)
        {
            return new ItemType
            {
                Name = itemName,
                Namespace = ns,
                Status = status,
                Messages = { new MessageType { Level = level, Value = message } }
            };
        }

        /// <summary>
        /// A result of the one item <see cref="GenSpecificItem"/> gives.
        /// </summary>
        public static List<ItemType> GenSpecificResult(string itemName, XNamespace ns, StatusEnumeration status, MessageLevelEnumeration level,
            string message)
        {
            return new List<ItemType> { GenSpecificItem(itemName, ns, status, level, message) };
        }

        /// <summary>
        /// Drops trailing directory separators, except the one of a root ("C:\", "/").
        /// </summary>
        public static string NormalizePath(this string path)
        {
            if (string.IsNullOrEmpty(path))
                return path;
            var trimmed = path.TrimEnd('\\', '/');
            if (trimmed.Length == 0 || trimmed.EndsWith(":"))
                return trimmed + path[trimmed.Length];
            return trimmed;
        }
    }
}
