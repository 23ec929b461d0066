/*
 * Writes a diagnostic snapshot of the loaded assemblies to a timestamped file, but only when a
 * "gclm/log" folder exists under GCFolder. Callers must set GCFolder first, because IsEnabled and
 * Write both build paths from it. IsEnabled checks for the folder once and caches the answer for
 * the rest of the process. Each log lists the product, the entry, calling and executing
 * assemblies, then every loaded assembly with its modules and its ".gclicx" and ".licenses"
 * resources encoded as base64.
 */
using System;
using System.IO;
using System.Reflection;

namespace GrapeCity.ActiveReports.Win.Internal
{
    internal static class LicenseLog
    {
        public static string GCFolder;

        /// <summary>
        /// Null until the first IsEnabled call; creating or deleting the log folder afterwards has
        /// no effect.
        /// </summary>
        private static bool? isEnabled;

        public static bool IsEnabled()
        {
            if (isEnabled == null)
            {
                var outFolder = Path.Combine(GCFolder, "gclm", "log");
                isEnabled = Directory.Exists(outFolder);
            }
            return isEnabled.Value;
        }

        public static void Write(ProductBase product)
        {
            // Named by local time to the second in yyMMddHHmmss form; a second write within the
            // same second replaces the file, since File.CreateText overwrites.
            var outFile = File.CreateText(Path.Combine(GCFolder, "gclm", "log", string.Format(@"{0:yyMMddHHmmss}.log", DateTime.Now)));
            outFile.WriteLine(string.Format("Product: {0}, {1}, {2}", product.Name, product.Version, product.Guid));
            outFile.WriteLine(string.Format("Entry Assembly: {0}", GetAssemblyName(Assembly.GetEntryAssembly())));
            outFile.WriteLine(string.Format("Calling Assembly: {0}", GetAssemblyName(Assembly.GetCallingAssembly())));
            outFile.WriteLine(string.Format("Executing Assembly: {0}", GetAssemblyName(Assembly.GetExecutingAssembly())));
            outFile.WriteLine(new string('-', 80));
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                WriteAssembly(outFile, asm);
            }
            outFile.Close();
        }

        private static void WriteAssembly(StreamWriter outFile, Assembly asm)
        {
            // An error for one assembly is written into the log instead of being thrown, so the
            // remaining assemblies are still listed.
            try
            {
                outFile.WriteLine("- " + asm.GetName());
                if (asm.IsDynamic)
                {
                    outFile.WriteLine("  - [Dynamic]");
                    return;
                }
                outFile.WriteLine("  - Modules");
                foreach (var module in asm.Modules)
                {
                    outFile.WriteLine(string.Format("    - {0}({1})", module.Name, module.ScopeName));
                }
                outFile.WriteLine("  - Resources");
                var names = asm.GetManifestResourceNames();
                for (int i = 0; i < names.Length;i++)
                {
                    string name = names[i];
                    if (name.EndsWith(@".gclicx", StringComparison.OrdinalIgnoreCase)
                        || name.EndsWith(@".licenses", StringComparison.OrdinalIgnoreCase))
                    {
                        outFile.WriteLine(string.Format("    - {0}= {1}", name, GetResource(asm, name)));
                    }
                }
            }
            catch (Exception ex)
            {
                outFile.WriteLine("- Exception:" + ex.GetType());
                outFile.WriteLine(ex.Message);
                outFile.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// A null assembly, such as a missing entry assembly, is logged as "[null]" instead of
        /// throwing.
        /// </summary>
        private static string GetAssemblyName(Assembly asm)
        {
            if (asm == null)
                return "[null]";
            return asm.GetName().ToString();
        }

        private static string GetResource(Assembly asm, string resourceName)
        {
            var stream = asm.GetManifestResourceStream(resourceName);
            using (var sr = new BinaryReader(stream))
            {
                // Reads the whole resource in one call, sized by the stream's Length cast to int.
                return Convert.ToBase64String(sr.ReadBytes((int)stream.Length));
            }
        }
    }
}
