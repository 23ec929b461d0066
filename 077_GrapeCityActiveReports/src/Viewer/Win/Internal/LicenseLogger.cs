/*
 * Writes a diagnostic snapshot of the assemblies loaded during license lookup. IsEnabled checks
 * once whether a gclm/log directory exists under GCFolder and caches the answer for the life of
 * the process. Write then creates a timestamped log file. The file lists the product, the entry,
 * calling and executing assemblies, and, for each loaded assembly, its modules and the Base64
 * content of its license resources. GCFolder must be set before either method is called, because
 * Path.Combine throws on a null path.
 */
using System;
using System.IO;
using System.Reflection;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal {
    internal static class LicenseLogger {
        public static string GCFolder = null;
        /// <summary>
        /// Null until the first IsEnabled call, which stores the result of the directory check
        /// here. Creating or deleting the log directory afterwards has no effect.
        /// </summary>
        static bool? isEnabled;

        public static bool IsEnabled() {
            if (!isEnabled.HasValue) {
                var logPath = Path.Combine(GCFolder, "gclm", "log");
                isEnabled = Directory.Exists(logPath);
            }

            return isEnabled.Value;
        }

        public static void Write(LicenseDefinition product) {
            // The yyMMddHHmmss format names the file down to the second. Two writes within the
            // same second reuse one name, and CreateText overwrites the earlier file.
            var stream = File.CreateText(Path.Combine(GCFolder, "gclm", "log", string.Format("{0:yyMMddHHmmss}.log", DateTime.Now)));
            stream.WriteLine(string.Format("Product: {0}, {1}, {2}", product.Name, product.Version, product.Guid));
            stream.WriteLine(string.Format("Entry Assembly: {0}", GetAssemblyName(Assembly.GetEntryAssembly())));
            stream.WriteLine(string.Format("Calling Assembly: {0}", GetAssemblyName(Assembly.GetCallingAssembly())));
            stream.WriteLine(string.Format("Executing Assembly: {0}", GetAssemblyName(Assembly.GetExecutingAssembly())));
            stream.WriteLine(new string('-', 80));
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies()) {
                WriteAssembly(stream, assembly);
            }
            stream.Close();
        }

        /// <summary>
        /// Any exception raised while describing one assembly is written into the log rather than
        /// thrown. This lets Write's loop go on to the remaining assemblies.
        /// </summary>
        static void WriteAssembly(StreamWriter stream, Assembly assembly) {
            try {
                stream.WriteLine("- " + assembly.GetName()?.ToString());
                // Dynamic assemblies are only marked. The module and manifest-resource queries
                // that follow are skipped for them.
                if (assembly.IsDynamic) {
                    stream.WriteLine("  - [Dynamic]");
                    return;
                }
                stream.WriteLine("  - Modules");
                foreach (var module in assembly.Modules) {
                    stream.WriteLine(string.Format("    - {0}({1})", module.Name, module.ScopeName));
                }
                stream.WriteLine("  - Resources");
                var resourceNames = assembly.GetManifestResourceNames();
                for (int i = 0; i < resourceNames.Length; i++) {
                    var resourceName = resourceNames[i];
                    // Only resources ending in .gclicx or .licenses (compared case-insensitively)
                    // are dumped, each as its whole content in Base64.
                    if (resourceName.EndsWith(".gclicx", StringComparison.OrdinalIgnoreCase) ||
                        resourceName.EndsWith(".licenses", StringComparison.OrdinalIgnoreCase)) {
                        stream.WriteLine(string.Format("    - {0}= {1}", resourceName, GetResource(assembly, resourceName)));
                    }
                }
            }
            catch (Exception e) {
                stream.WriteLine("- Exception:" + e.GetType()?.ToString());
                stream.WriteLine(e.Message);
                stream.WriteLine(e.StackTrace);
            }
        }

        static string GetAssemblyName(Assembly assembly) {
            if (assembly == null) {
                return "[null]";
            }
            return assembly.GetName().ToString();
        }

        static string GetResource(Assembly assembly, string name) {
            var stream = assembly.GetManifestResourceStream(name);
            using (var reader = new BinaryReader(stream)) {
                var data = reader.ReadBytes((int)stream.Length);
                return Convert.ToBase64String(data);
            }
        }
    }
}
