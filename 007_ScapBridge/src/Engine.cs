using System;
using System.Xml.Linq;
using Scap.Bridge.Oval.Schema;

namespace Scap.Bridge
{
    /// <summary>
    /// Base of the long-running engine parts (evaluator, collector), which poll the flag between steps.
    /// </summary>
    public abstract class CancellableBase
    {
        public virtual bool IsCancellationRequested { get; set; }
    }

    /// <summary>
    /// Engine switches.
    /// </summary>
    [Flags]
    public enum EngineFlag
    {
        None = 0x00,

        /// <summary>
        /// The document's external variables get their operations replaced before collection.
        /// </summary>
        RandomizedExternals = 0x01,

        /// <summary>
        /// Progress is also written to the standard output.
        /// </summary>
        EnableStdOutput = 0x02
    }

    /// <summary>
    /// Options of one evaluation.
    /// </summary>
    public class EngineOptions
    {
        public EngineFlag Flags { get; set; }
    }

    /// <summary>
    /// Reports the stage an evaluation has reached.
    /// </summary>
    public class OvalStatusEventArgs : EventArgs
    {
        public enum OvalStatus
        {
            StartLoad,
            StartValidation,
            StartCollection,
            StartEvaluation,
            StartGeneration
        }

        public OvalStatusEventArgs(OvalStatus status)
        {
            Status = status;
        }

        public OvalStatus Status { get; }
    }

    /// <summary>
    /// Engine information, written as the generator of every document the engine produces.
    /// </summary>
    public sealed class About
    {
        public static About Instance { get; } = new About();

        private About()
        {
            var name = typeof(About).Assembly.GetName();
            ProductName = name.Name;
            ProductVersion = name.Version.ToString();
        }

        public string ProductName { get; }

        public string ProductVersion { get; }

        /// <summary>
        /// The OVAL language version the engine reads and writes.
        /// </summary>
        public string SchemaVersion => "5.11";

        /// <summary>
        /// The &lt;generator&gt; element in the document namespace <paramref name="ns"/>, its children in
        /// oval-common, stamped with the current local time.
        /// </summary>
        public XElement GetGenerator(XNamespace ns)
        {
            return new XElement(ns + "generator",
                new XElement(Ns.OvalCommon + "product_name", ProductName),
                new XElement(Ns.OvalCommon + "product_version", ProductVersion),
                new XElement(Ns.OvalCommon + "schema_version", SchemaVersion),
                new XElement(Ns.OvalCommon + "timestamp", DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss")));
        }
    }
}
