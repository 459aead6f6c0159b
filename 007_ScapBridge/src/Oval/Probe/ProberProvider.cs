/*
 * Finds every probe once, on first use, and answers lookups by definitions namespace, object local
 * name and operating-system family. GetProber and GetStatistics share the list that FindProbers
 * builds, so whichever is called first pays for scanning assemblies and creating each probe.
 * Candidate assemblies are the bridge assembly and those that reference it directly, taken from
 * the app domain and from the DLLs in the bridge's folder. Lookups take the first match in
 * discovery order, so a repeat found later never wins a family the earlier probe already serves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using NLog;
using Scap.Bridge.Oval.Types;
using Scap.Bridge.Targets;

namespace Scap.Bridge.Oval.Probe
{
    /// <summary>
    /// Finds the probes by reflection: the non-abstract ProberBase subclasses (internal ones too) in
    /// the loaded assemblies and in the assemblies beside Scap.Bridge.dll that reference it. One
    /// instance of each probe serves the whole process.
    /// </summary>
    public static class ProberProvider
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode runs FindProbers once even when first calls race, and
        /// it caches an exception from that run for every later call.
        /// </summary>
        private static readonly Lazy<List<ProberBase>> Probers = new Lazy<List<ProberBase>>(FindProbers);

        /// <summary>
        /// The probe of the object (namespace, local name) for the target's family; target null (a
        /// local run) counts as Windows. Null when there is none.
        /// </summary>
        public static ProberBase GetProber(string ns, string objectName, ScapTarget target)
        {
            var family = target == null ? OsFamily.Windows : target.OperatingSystemFamily;
            // Namespace and name must equal the probe's strings exactly, since plain string
            // equality is case-sensitive.
            return Probers.Value.FirstOrDefault(p => p.Namespace == ns && p.Name == objectName && p.SupportedFamilies.Contains(family));
        }

        public static ProberStatistics GetStatistics()
        {
            return new ProberStatistics(Probers.Value);
        }

        private static List<ProberBase> FindProbers()
        {
            var bridge = typeof(ProberBase).Assembly;
            // Dynamic assemblies have no file to scan, so they are left out both here and in the
            // name check below.
            var loaded = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToList();
            // Only direct references count: an assembly that reaches the bridge only through
            // another assembly is not scanned.
            var assemblies = loaded.Where(a => References(a, bridge)).ToList();
            // CodeBase is the original place, also when the runner works on shadow copies.
            var folder = Path.GetDirectoryName(new Uri(bridge.CodeBase).LocalPath);
            if (!string.IsNullOrEmpty(folder))
            {
                foreach (var file in Directory.GetFiles(folder, "*.dll"))
                {
                    try
                    {
                        var name = AssemblyName.GetAssemblyName(file);
                        // Matching by simple name alone means a DLL whose name is already loaded
                        // is skipped whatever its version; the loaded copy was already considered
                        // above.
                        if (loaded.Any(a => a.GetName().Name == name.Name))
                            continue;
                        // LoadFrom keeps the assembly in the process even when it turns out not to
                        // reference the bridge; files that are not managed assemblies throw before
                        // this and are only logged.
                        var assembly = Assembly.LoadFrom(file);
                        if (References(assembly, bridge))
                            assemblies.Add(assembly);
                    }
                    catch (Exception ex)
                    {
                        Logger.Debug("Skipped \"{0}\": {1}", file, ex.Message);
                    }
                }
            }

            var probers = new List<ProberBase>();
            foreach (var type in assemblies.SelectMany(GetLoadableTypes))
            {
                // Types with only constructors that take parameters are skipped; the constructor
                // may be non-public, which is why CreateInstance passes true.
                if (type.IsAbstract || type.IsGenericTypeDefinition || !typeof(ProberBase).IsAssignableFrom(type) ||
                    type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                    continue;
                try
                {
                    var prober = (ProberBase)Activator.CreateInstance(type, true);
                    // Example: a WinIndProber and an IndProber with the same Name share namespace
                    // and the Windows family, so the one found second is reported.
                    if (probers.Any(p => p.Namespace == prober.Namespace && p.Name == prober.Name &&
                                         p.SupportedFamilies.Intersect(prober.SupportedFamilies).Any()))
                        Logger.Warn("Probe {0} repeats {1} {2}; the first one found is used.", type.FullName, prober.Namespace, prober.Name);
                    // The repeat is still kept, so it serves any family the earlier probe lacks;
                    // in the example the IndProber would still answer for non-Windows targets.
                    probers.Add(prober);
                }
                catch (Exception ex)
                {
                    // Failures in the constructor or in the Namespace, Name or SupportedFamilies
                    // getters drop only this type; discovery goes on.
                    Logger.Error(ex, "Probe {0} could not be created.", type.FullName);
                }
            }
            Logger.Debug("{0} probes found.", probers.Count);
            return probers;
        }

        private static bool References(Assembly assembly, Assembly bridge)
        {
            // Comparison by simple name ignores version and public key token.
            return assembly == bridge || assembly.GetReferencedAssemblies().Any(n => n.Name == bridge.GetName().Name);
        }

        private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // The exception's Types array holds null for each type that failed to load; the
                // rest are still usable.
                return ex.Types.Where(t => t != null);
            }
        }
    }

    /// <summary>
    /// The registered probes, one line each: namespace, object, item, class, families, remote
    /// support and author.
    /// </summary>
    public class ProberStatistics
    {
        internal ProberStatistics(IEnumerable<ProberBase> probers)
        {
            // Sorting uses the default culture-sensitive string comparer, first on namespace, then
            // on local name.
            Probes = probers.OrderBy(p => p.Namespace).ThenBy(p => p.Name).Select(Describe).ToList();
        }

        public IList<string> Probes { get; }

        public override string ToString()
        {
            return string.Format("{0} probes registered.", Probes.Count) + Environment.NewLine + string.Join(Environment.NewLine, Probes);
        }

        private static string Describe(ProberBase prober)
        {
            var type = prober.GetType();
            // This overload searches base classes too, and AuthorAttribute is inheritable, so a
            // probe without its own attribute shows its base class's.
            var author = (AuthorAttribute)Attribute.GetCustomAttribute(type, typeof(AuthorAttribute));
            // Families are comma-joined; tunnels are listed only when remoting is supported,
            // otherwise "no" is printed.
            return string.Format("{0} {1} -> {2} ({3}; {4}; remote: {5}; author: {6})", prober.Namespace, prober.Name, prober.ItemName,
                type.FullName, string.Join(",", prober.SupportedFamilies),
                prober.IsRemotingSupported ? string.Join(",", prober.SupportedTunnels) : "no",
                author == null ? "unknown" : author.Author + "/" + author.CodeQuality);
        }
    }
}
