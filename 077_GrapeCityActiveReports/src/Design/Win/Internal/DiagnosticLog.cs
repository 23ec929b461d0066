/*
 * Writes a one-off diagnostic report about the running process, but only when a log folder exists
 * beneath the folder held in GCFolder. GCFolder must be assigned before IsEnabled or Write is
 * called, because both combine it into a path. IsEnabled checks for the folder once and caches the
 * answer for the whole process. Write creates a timestamped file and records the product fields
 * and the entry, calling and executing assemblies. It then lists every loaded assembly with its
 * modules and the Base64 contents of its license-related resources.
 */
using System;
using System.IO;
using System.Reflection;

namespace GrapeCity.ActiveReports.Design.Win.Internal {
    internal static class DiagnosticLog
    {
        public static string GCFolder;

        /// <summary>
        /// Null until the first IsEnabled call. After that it holds the cached existence check, so
        /// a log folder created later is not noticed.
        /// </summary>
        private static bool? isEnabled;

        #region ==== Methods ====

        public static bool IsEnabled()
        {
            if (!isEnabled.HasValue)
            {
                string logFolder = Path.Combine(GCFolder, "gclm", "log");
                isEnabled = Directory.Exists(logFolder);
            }
            return isEnabled.Value;
        }

        public static void Write(ProductInfo2 product)
        {
            // The yyMMddHHmmss pattern has one-second resolution. Two writes in the same second
            // produce the same name, and CreateText overwrites the earlier file.
            StreamWriter writer = File.CreateText(Path.Combine(GCFolder, "gclm", "log", string.Format("{0:yyMMddHHmmss}.log", DateTime.Now)));
            writer.WriteLine(string.Format("Product: {0}, {1}, {2}", product.Name, product.Version, product.Guid));
            // GetEntryAssembly can return null, which GetAssemblyName prints as [null].
            writer.WriteLine(string.Format("Entry Assembly: {0}", GetAssemblyName(Assembly.GetEntryAssembly())));
            writer.WriteLine(string.Format("Calling Assembly: {0}", GetAssemblyName(Assembly.GetCallingAssembly())));
            writer.WriteLine(string.Format("Executing Assembly: {0}", GetAssemblyName(Assembly.GetExecutingAssembly())));
            writer.WriteLine(new string('-', 80));
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                WriteAssembly(writer, assembly);
            }
            writer.Close();
        }

        private static void WriteAssembly(StreamWriter writer, Assembly a)
        {
            try
            {
                // An exception from any one assembly is caught below and written into the log, so
                // the loop in Write goes on to the next assembly.
                writer.WriteLine("- " + a.GetName()?.ToString());
                // Reading modules and manifest resources is not supported on dynamic assemblies,
                // so only the marker line is written for them.
                if (a.IsDynamic)
                {
                    writer.WriteLine("  - [Dynamic]");
                    return;
                }
                writer.WriteLine("  - Modules");
                foreach (Module module in a.Modules)
                {
                    writer.WriteLine(string.Format("    - {0}({1})", module.Name, module.ScopeName));
                }
                writer.WriteLine("  - Resources");
                string[] manifestResourceNames = a.GetManifestResourceNames();
                for (int i = 0; i < manifestResourceNames.Length; i++)
                {
                    string name = manifestResourceNames[i];
                    // Only resources ending in .gclicx or .licenses are dumped, matched
                    // case-insensitively, with their whole content Base64-encoded by GetResource.
                    if (name.EndsWith(".gclicx", StringComparison.OrdinalIgnoreCase) || name.EndsWith(".licenses", StringComparison.OrdinalIgnoreCase))
                    {
                        writer.WriteLine(string.Format("    - {0}= {1}", name, GetResource(a, name)));
                    }
                }
            }
            catch (Exception ex)
            {
                writer.WriteLine("- Exception:" + ex.GetType()?.ToString());
                writer.WriteLine(ex.Message);
                writer.WriteLine(ex.StackTrace);
            }
        }

        private static string GetAssemblyName(Assembly a)
        {
            if (a == null)
            {
                return "[null]";
            }
            return a.GetName().ToString();
        }

        private static string GetResource(Assembly a, string name)
        {
            Stream stream = a.GetManifestResourceStream(name);
            using (BinaryReader binaryReader = new BinaryReader(stream))
            {
                // Reads the whole stream in one call. The length is cast to int, so the resource
                // has to fit in an int-sized array.
                return Convert.ToBase64String(binaryReader.ReadBytes((int)stream.Length));
            }
        }

        #endregion
    }
}
