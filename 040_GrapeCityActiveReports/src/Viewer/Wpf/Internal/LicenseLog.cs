/*
 * Writes licensing trace files into a folder obtained from LicenseStorage, creating one new file
 * per call, named by the local time. IsEnabled resolves and caches that folder. Both writers
 * return at once while the cached folder is null or empty, so IsEnabled must run first for
 * anything to be written. Design-time logs record the machine, the product descriptor, the feature
 * and the loaded product's licenses. Runtime logs add the entry, calling and executing assembly
 * names, a Base32-encoded stack trace, and a dump of every loaded assembly's modules and license
 * resources.
 */
namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;

    /// <summary>
    /// Records runtime/design-time licensing trace information into a log folder.
    /// 
    /// The trace log is written to the log folder, with a timestamp as the file name.
    /// 
    /// This Class has normal performance when the log folder is not specified.
    /// </summary>
    internal static class LicenseLog
    {
        #region Fields

        /// <summary>
        /// Cached log folder. Null means not yet resolved, so IsEnabled asks LicenseStorage again.
        /// An empty string is kept, so logging stays off without another query.
        /// </summary>
        internal static string logFolder;

        #endregion

        #region Methods

        /// <summary>
        /// Returns true only when the resolved folder is non-empty. Callers check this before each
        /// Write call, because the writers read logFolder directly and do nothing while it is still
        /// null.
        /// </summary>
        internal static bool IsEnabled()
        {
            if (logFolder == null)
            {
                logFolder = LicenseStorage.GetLogFolder();
            }
            return !string.IsNullOrEmpty(logFolder);
        }

        internal static void WriteDesignTimeLog(string feature, LicensedProduct productDescriptor, Product product)
        {
            if (string.IsNullOrEmpty(logFolder))
            {
                return;
            }

            // The file name is the local time in ten-thousandths of a second: yyMMddHHmmssffff
            // gives 16 digits. File.CreateText replaces any file already at that path.
            var logPath = Path.Combine(logFolder, $"{DateTime.Now:yyMMddHHmmssffff}.log");
            using (var sw = File.CreateText(logPath))
            {
                sw.WriteLine($"Machine: {Environment.MachineName}");
                sw.WriteLine($"Product: {productDescriptor.Code}, {productDescriptor.Guid}, {productDescriptor.Version}");
                sw.WriteLine($"Feature: {feature}");

                // Product is null when nothing was loaded for the code; then only the three header
                // lines are written.
                if (product != null)
                {
                    sw.WriteLine("Data:");
                    sw.WriteLine(product.Data.NativeData);

                    foreach (var lic in product.Licenses)
                    {
                        // Null native data is encoded as an empty string, so one license without
                        // data does not stop the listing.
                        sw.WriteLine($"{lic.DisplayName}, State={lic.State}, Trial={lic.Trial}, Expired={lic.ExpiredDate}, Native={LicenseCrypto.ToBase64(lic.NativeData ?? string.Empty)}");
                    }
                }
            }
        }

        internal static void WriteRunTimeLog(string code, string feature, List<ProductLicense> licenses)
        {
            if (string.IsNullOrEmpty(logFolder))
            {
                return;
            }

            var logPath = Path.Combine(logFolder, $"{DateTime.Now:yyMMddHHmmssffff}.log");
            using (var sw = File.CreateText(logPath))
            {
                sw.WriteLine($"Product: {code}, {feature}");
                // Each name goes through GetAssemblyName, so a missing entry assembly prints
                // [null] and a failing GetName prints [exception] instead of ending the log.
                sw.WriteLine($"Entry Assembly: {GetAssemblyName(Assembly.GetEntryAssembly())}");
                sw.WriteLine($"Calling Assembly: {GetAssemblyName(Assembly.GetCallingAssembly())}");
                sw.WriteLine($"Executing Assembly: {GetAssemblyName(Assembly.GetExecutingAssembly())}");


                sw.WriteLine(new string('-', 80));
                sw.WriteLine($"Loaded Licenses");
                foreach (var license in licenses)
                {
                    sw.WriteLine($"{license.DisplayName}, State={license.State}, Trial={license.Trial}, Expired={license.ExpiredDate}, Native={LicenseCrypto.ToBase64(license.NativeData ?? string.Empty)}");
                }
                sw.WriteLine(new string('-', 80));
                WriteStackTrace(sw);
                sw.WriteLine(new string('-', 80));

                // Every assembly in the current domain is dumped in turn. WriteAssembly catches
                // its own errors, so one failing assembly does not stop the rest.
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    WriteAssembly(sw, asm);
                }
            }
        }

        private static void WriteStackTrace(StreamWriter sw)
        {
            try
            {
                // Skips the seven innermost frames. Each remaining frame becomes one
                // Base32-encoded line with the declaring type and method name, or an encoded
                // placeholder when the frame has no method.
                StackTrace st = new StackTrace(7);
                StackFrame[] frames = st.GetFrames();
                for (int i = 0; i < frames.Length; i++)
                {
                    System.Reflection.MethodBase m = frames[i].GetMethod();
                    if (m != null)
                    {
                        sw.WriteLine(Base32Encoder.TextToBase32($"  at {m.DeclaringType?.FullName}.{m.Name}"));
                    }
                    else
                    {
                        sw.WriteLine(Base32Encoder.TextToBase32("  at ?"));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while walking the stack is written into the log instead of
                // propagating to the caller.
                sw.WriteLine($"- Exception:{ex.GetType()}");
                sw.WriteLine(ex.Message);
                sw.WriteLine(ex.StackTrace);
            }
        }

        private static void WriteAssembly(StreamWriter sw, Assembly asm)
        {
            try
            {
                sw.WriteLine($"- {asm.GetName()}");
                // Dynamic assemblies are only marked; their modules and resources are not listed.
                if (asm.IsDynamic)
                {
                    sw.WriteLine($"  - [Dynamic]");
                    return;
                }
                sw.WriteLine($"  - Modules");
                foreach (var m in asm.Modules)
                {
                    sw.WriteLine($"    - {m.Name}({m.ScopeName})");
                }
                sw.WriteLine($"  - Resources");
                var resNames = asm.GetManifestResourceNames();
                for (int i = 0; i < resNames.Length; i++)
                {
                    var resName = resNames[i];
                    // Only resources whose names end with one of these three extensions, compared
                    // case-insensitively, are dumped; all other resources are skipped.
                    if (resName.EndsWith(".sa3licx", StringComparison.OrdinalIgnoreCase)
                        || resName.EndsWith(".gclicx", StringComparison.OrdinalIgnoreCase)
                        || resName.EndsWith(".licenses", StringComparison.OrdinalIgnoreCase))
                    {
                        sw.WriteLine($"    - {resName}= {GetResource(asm, resName)}");
                    }
                }
            }
            catch (Exception ex)
            {
                sw.WriteLine($"- Exception:{ex.GetType()}");
                sw.WriteLine(ex.Message);
                sw.WriteLine(ex.StackTrace);
            }
        }

        private static string GetAssemblyName(Assembly asm)
        {
            if (asm == null)
            {
                return "[null]";
            }

            try
            {
                return asm.GetName().ToString();
            }
            catch
            {
                return "[exception]";
            }
        }

        private static string GetResource(Assembly asm, string resName)
        {
            // Returns the whole resource as Base64, or [null] when no stream is returned for the
            // name.
            var stream = asm.GetManifestResourceStream(resName);
            if (stream == null)
            {
                return "[null]";
            }

            using (var binaryReader = new BinaryReader(stream))
            {
                // Reads stream.Length bytes in one call, with the length cast to int. Disposing
                // the reader also disposes the stream.
                return Convert.ToBase64String(binaryReader.ReadBytes((int)stream.Length));
            }
        }

        #endregion
    }
}
