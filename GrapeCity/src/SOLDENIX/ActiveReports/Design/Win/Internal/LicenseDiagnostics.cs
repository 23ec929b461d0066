/*
 * Writes an optional diagnostic log of the loaded assemblies and their embedded license resources.
 * Logging is on only when a gclm/log directory exists under GCFolder, which must be set before
 * IsEnabled or Write runs because Path.Combine throws on a null path. IsEnabled checks the
 * directory once and caches the answer; Write creates a new timestamped file, records the product
 * identity and the entry, calling and executing assemblies, then dumps each assembly in the
 * current AppDomain.
 */
using System;
using System.IO;
using System.Reflection;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class LicenseDiagnostics
    {
        public static string GCFolder;
        /// <summary>
        /// Null means not yet checked; once set, the answer holds for the process, so creating or
        /// deleting the log directory later changes nothing.
        /// </summary>
        private static bool? isEnabled = null;

        public static bool IsEnabled()
        {
            if (isEnabled == null)
            {
                string Folder = Path.Combine(GCFolder, "gclm", "log");
                isEnabled = Directory.Exists(Folder);
            }
            return (bool)isEnabled;
        }

        public static void Write(ProductInfo p)
        {
            // The file name is the local time formatted yyMMddHHmmss, so two writes in the same
            // second reuse one name and File.CreateText overwrites the earlier log.
            StreamWriter OutputStream = File.CreateText(Path.Combine(GCFolder, "gclm", "log", string.Format("{0:yyMMddHHmmss}.log", DateTime.Now)));
            OutputStream.WriteLine(string.Format("Product: {0}, {1}, {2}", p.Name, p.Version, p.Guid));
            OutputStream.WriteLine(string.Format("Entry Assembly: {0}", GetAssemblyName(Assembly.GetEntryAssembly())));
            // GetCallingAssembly here gives the assembly whose method called Write.
            OutputStream.WriteLine(string.Format("Calling Assembly: {0}", GetAssemblyName(Assembly.GetCallingAssembly())));
            OutputStream.WriteLine(string.Format("Executing Assembly: {0}", GetAssemblyName(Assembly.GetExecutingAssembly())));
            OutputStream.WriteLine(new string('-', 80));
            foreach (Assembly OneAssembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                WriteAssembly(OutputStream, OneAssembly);
            }
            OutputStream.Close();
        }

        /// <summary>
        /// Lists one assembly's modules and the Base64 contents of its resources ending in .gclicx
        /// or .licenses. Any exception is written into the log and ends this assembly's entry, so
        /// one bad assembly does not stop the loop in Write.
        /// </summary>
        private static void WriteAssembly(StreamWriter OutData, Assembly TargetAssembly)
        {
            //load module and manifest resources
            try
            {
                OutData.WriteLine("- " + TargetAssembly.GetName().ToString());
                // Dynamic assemblies throw NotSupportedException from GetManifestResourceNames, so
                // they are only marked.
                if (!TargetAssembly.IsDynamic)
                {
                    OutData.WriteLine("  - Modules");
                    foreach (Module m in TargetAssembly.Modules)
                    {
                        OutData.WriteLine(string.Format("    - {0}({1})", m.Name, m.ScopeName));
                    }
                    OutData.WriteLine("  - Resources");
                    string[] ManifestResourceNames = TargetAssembly.GetManifestResourceNames();
                    foreach (string OneManifestResourceName in ManifestResourceNames)
                    {
                        if (OneManifestResourceName.EndsWith(".gclicx", StringComparison.OrdinalIgnoreCase)
                            || OneManifestResourceName.EndsWith(".licenses", StringComparison.OrdinalIgnoreCase))
                        {
                            OutData.WriteLine(string.Format("    - {0}= {1}", OneManifestResourceName, GetResource(TargetAssembly, OneManifestResourceName)));
                        }
                    }
                }
                else
                {
                    OutData.WriteLine("  - [Dynamic]");
                }
            }
            catch (Exception ex)
            {
                OutData.WriteLine("- Exception:" + ex.GetType().ToString());
                OutData.WriteLine(ex.Message);
                OutData.WriteLine(ex.StackTrace);
            }
        }

        private static string GetAssemblyName(Assembly TargetAssembly)
        {
            if (TargetAssembly == null)
            {
                // GetEntryAssembly can return null, for example when managed code is started from
                // unmanaged code.
                return "[null]";
            }
            return TargetAssembly.GetName().ToString();
        }

        private static string GetResource(Assembly TargetAssembly, string ResourceName)
        {
            using (Stream FileStream = TargetAssembly.GetManifestResourceStream(ResourceName))
            {
                using (BinaryReader reader = new BinaryReader(FileStream))
                {
                    // Reads the whole resource in one call sized by the stream's Length and logs
                    // the bytes as Base64 text.
                    return Convert.ToBase64String(reader.ReadBytes((int)FileStream.Length));
                }
            }
        }
    }
}
