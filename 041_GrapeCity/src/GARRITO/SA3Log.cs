/*
 * Writes diagnostic log files for license lookups, one new file per call, into the folder returned
 * by FileHelper.GetLogFolder. IsEnabled resolves that folder on first use and must run before
 * either writer, because the writers return at once while logFolder is null or empty. Design-time
 * logs record the machine, descriptor, feature and each loaded license. Run-time logs add the
 * entry, calling and executing assemblies, an encoded stack trace and a list of every loaded
 * assembly with its license resources in base64.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace GARRITO
{
    // Log feature.
    // Everytime when licensing runtime is activated, a log of the information
    // is generated in a certain folder if the folder exists.
    //
    // This could be used to analyze drop-in-place licensing problems.
    //

    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "GARRITO Core File.")]
    internal static class SA3Log
    {
        /// <summary>
        /// Null means not yet resolved, and IsEnabled asks FileHelper again on each call. An empty
        /// string is kept and turns logging off for the process.
        /// </summary>
        internal static string logFolder;

        internal static bool IsEnabled()
        {
            if (logFolder == null)
            {
                logFolder = FileHelper.GetLogFolder();
            }
            return !string.IsNullOrEmpty(logFolder);
        }

        internal static void WriteDesignTimeLog(string feature, ProductDescriptor productDescriptor, Product product)
        {
            if (string.IsNullOrEmpty(logFolder)) { return; }

            // Facts & Data
            string file = System.IO.Path.Combine(SA3Log.logFolder, string.Format(CultureInfo.InvariantCulture, "{0:yyMMddHHmmssffff}.log", DateTime.Now));
            // The file name is the local time down to ten-thousandths of a second. CreateText
            // overwrites any existing file, so two logs in the same tick share one file and only
            // the later one is kept.
            using (var sw = System.IO.File.CreateText(file))
            {
                sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "Machine: {0}", Environment.MachineName));
                sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "Product: {0}, {1}, {2}", productDescriptor.Code, productDescriptor.Guid, productDescriptor.Version));
                sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "Feature: {0}", feature));
                if (product != null)
                {
                    sw.WriteLine("Data:");
                    // The product's NativeData is written as is. Each license's NativeData is
                    // base64-encoded, and a null is written as the encoding of an empty string.
                    sw.WriteLine(product.Data.NativeData);
                    foreach (var license in product.Licenses)
                    {
                        sw.WriteLine(string.Format("{0}, State={1}, Trial={2}, Expired={3}, Native={4}", license.DisplayName, license.State, license.Trial, license.ExpiredDate, Crypto.ToBase64(license.NativeData ?? string.Empty)));
                    }
                }
            }
        }

        internal static void WriteRunTimeLog(string code, string feature, List<SA3ComponentLicense> licenses)
        {
            if (string.IsNullOrEmpty(logFolder)) { return; }

            // Facts & Data
            string file = System.IO.Path.Combine(SA3Log.logFolder, string.Format(CultureInfo.InvariantCulture, "{0:yyMMddHHmmssffff}.log", DateTime.Now));
            using (var sw = System.IO.File.CreateText(file))
            {
                sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "Product: {0}, {1}", code, feature));
                sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "Entry Assembly: {0}", GetAssemblyName(Assembly.GetEntryAssembly())));
                sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "Calling Assembly: {0}", GetAssemblyName(Assembly.GetCallingAssembly())));
                sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "Executing Assembly: {0}", GetAssemblyName(Assembly.GetExecutingAssembly())));
                sw.WriteLine(new string('-', 80));
                sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "Loaded Licenses"));
                foreach (var license in licenses)
                {
                    sw.WriteLine(string.Format("{0}, State={1}, Trial={2}, Expired={3}, Native={4}", license.DisplayName, license.State, license.Trial, license.ExpiredDate, Crypto.ToBase64(license.NativeData ?? string.Empty)));
                }
                sw.WriteLine(new string('-', 80));

                // The stack and assembly sections catch their own exceptions, so a failure in one
                // of them still lets the rest of the file be written.
                WriteStackTrace(sw);
                sw.WriteLine(new string('-', 80));

                var asmList = AppDomain.CurrentDomain.GetAssemblies();
                foreach (var asm in asmList)
                {
                    WriteAssembly(sw, asm);
                }
            }
        }

        //
        // Distinguish between GARRITO, JITTING, ASP.NET, and etc (VS or lc.exe)
        //
        private static void WriteStackTrace(System.IO.StreamWriter sw)
        {
            try
            {
                var trace = new StackTrace(7); // 7: empirical value to skip current stackframe & other internal functions
                var stackFrames = trace.GetFrames();
                foreach (var frame in stackFrames)
                {
                    var method = frame.GetMethod();
                    if (method != null)
                    {
                        // Each frame is written as Base32-encoded text. A frame without a method
                        // is written as the encoding of "  at ?".
                        sw.WriteLine(Base32.TextToBase32(string.Format(CultureInfo.InvariantCulture, "  at {0}.{1}", method.DeclaringType?.FullName, method.Name)));
                    }
                    else
                    {
                        sw.WriteLine(Base32.TextToBase32(string.Format(CultureInfo.InvariantCulture, "  at ?")));
                    }
                }
            }
            catch (Exception x)
            {
                // Exception details are written as plain text, unlike the encoded frames.
                sw.WriteLine("- Exception:" + x.GetType()?.ToString());
                sw.WriteLine(x.Message);
                sw.WriteLine(x.StackTrace);
            }
        }

        /// <summary>
        /// Writes the assembly name and, for non-dynamic assemblies, its modules and the base64
        /// content of resources ending in .sa3licx, .gclicx or .licenses. An exception replaces the
        /// remaining lines for that assembly only.
        /// </summary>
        private static void WriteAssembly(System.IO.StreamWriter sw, Assembly asm)
        {
            try
            {
                sw.WriteLine("- " + asm.GetName()?.ToString());
                if (asm.IsDynamic)
                {
                    sw.WriteLine("  - [Dynamic]");
                    return;
                }

                sw.WriteLine("  - Modules");
                foreach (var module in asm.Modules)
                {
                    sw.WriteLine(string.Format("    - {0}({1})", module.Name, module.ScopeName));
                }

                sw.WriteLine("  - Resources");
                var res = asm.GetManifestResourceNames();
                foreach (var name in res)
                {
                    if (name.EndsWith(".sa3licx", StringComparison.OrdinalIgnoreCase) ||
                        name.EndsWith(".gclicx", StringComparison.OrdinalIgnoreCase) ||
                        name.EndsWith(".licenses", StringComparison.OrdinalIgnoreCase))
                    {
                        sw.WriteLine(string.Format("    - {0}= {1}", name, GetResource(asm, name)));
                    }
                }
            }
            catch (Exception x)
            {
                // FileNotFoundException
                // FileLoadException, fusionlog
                // failed to write log
                sw.WriteLine("- Exception:" + x.GetType()?.ToString());
                sw.WriteLine(x.Message);
                sw.WriteLine(x.StackTrace);
            }
        }

        /// <summary>
        /// Returns "[null]" for no assembly and "[exception]" if GetName throws, so the header
        /// lines can always be written.
        /// </summary>
        private static string GetAssemblyName(Assembly asm)
        {
            if (asm == null) { return "[null]"; }
            try
            {
                return asm.GetName().ToString();
            }
            catch
            {
            }
            return "[exception]";
        }

        /// <summary>
        /// Reads the whole resource stream and base64-encodes it; a missing resource gives
        /// "[null]".
        /// </summary>
        private static string GetResource(Assembly asm, string resName)
        {
            var stream = asm.GetManifestResourceStream(resName);
            if (stream == null) { return "[null]"; }
            using (var reader = new System.IO.BinaryReader(stream))
            {
                var bytes = reader.ReadBytes((int)stream.Length);
                return Convert.ToBase64String(bytes);
            }
        }
    }
}
