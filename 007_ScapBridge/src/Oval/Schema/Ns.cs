using System;
using System.IO;
using System.Xml.Linq;

namespace Scap.Bridge.Oval.Schema
{
    /// <summary>
    /// The OVAL XML namespaces, and the folder that holds their XSD schemas.
    /// </summary>
    public class Ns
    {
        private const string Oval = "http://oval.mitre.org/XMLSchema/";

        public static readonly XNamespace OvalCommon = Oval + "oval-common-5";
        public static readonly XNamespace OvalDef = Oval + "oval-definitions-5";
        public static readonly XNamespace OvalVar = Oval + "oval-variables-5";
        public static readonly XNamespace OvalSc = Oval + "oval-system-characteristics-5";
        public static readonly XNamespace OvalRes = Oval + "oval-results-5";
        public static readonly XNamespace OvalDir = Oval + "oval-directives-5";
        public static readonly XNamespace IndDef = Oval + "oval-definitions-5#independent";
        public static readonly XNamespace IndSc = Oval + "oval-system-characteristics-5#independent";
        public static readonly XNamespace WinDef = Oval + "oval-definitions-5#windows";
        public static readonly XNamespace WinSc = Oval + "oval-system-characteristics-5#windows";
        public static readonly XNamespace LinuxDef = Oval + "oval-definitions-5#linux";
        public static readonly XNamespace IosDef = Oval + "oval-definitions-5#ios";
        public static readonly XNamespace SelvarixDef = Oval + "oval-definitions-5#selvarix";
        public static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";

        /// <summary>
        /// Schemas are looked for in the "xsd" folder beside the program.
        /// </summary>
        public Ns() : this(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "xsd"))
        {
        }

        public Ns(string schemasPath)
        {
            SchemasPath = schemasPath;
        }

        public string SchemasPath { get; }

        /// <summary>
        /// Maps a definitions namespace to the system-characteristics namespace of the same family.
        /// </summary>
        public static XNamespace ToSc(string definitionsNamespace)
        {
            return definitionsNamespace.Replace(OvalDef.NamespaceName, OvalSc.NamespaceName);
        }
    }
}
