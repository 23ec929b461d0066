/*
 * Finds the license for the product type T, a ProductInfo2 subclass whose fresh instances supply
 * the product Guid and the licensing options. The design-time license comes from two text files in
 * a per-Guid folder under the machine or user application-data area. The run-time license is
 * looked for first as a key saved in the LicenseManager context, then in .gclicx manifest
 * resources of loaded assemblies. A resource counts only when its target name matches the assembly
 * that carries it, and if every search fails an empty run-time license is used. Both results are
 * cached per thread, and WriteLicenseContext saves the design-time data so that ReadLicenseContext
 * can find it later.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace GrapeCity.ActiveReports.Design.Win.Internal {
    internal static class LicenseProvider2<T> where T : ProductInfo2, new()
    {
        /// <summary>
        /// ThreadStatic, so each thread starts with null and repeats the lookup on its first
        /// access. Nothing here ever clears the cache.
        /// </summary>
        [ThreadStatic]
        private static License2<T> _designTimeLicense;

        [ThreadStatic]
        private static License2<T> _runTimeLicense;

        #region ==== Properties ====

        public static License2<T> DesignTimeLicense
        {
            get
            {
                if (_designTimeLicense == null)
                {
                    // A new T is built only to read its Guid and options; it is not kept.
                    var context = Activator.CreateInstance<T>();
                    _designTimeLicense = GetDesignTimeLicenseNative(context);
                }
                return _designTimeLicense;
            }
        }

        public static License2<T> RunTimeLicense
        {
            get
            {
                // On a thread's first access the order is saved context key, then embedded
                // resources, then a fallback with null license text. The fallback means the
                // property never returns null.
                if (_runTimeLicense == null)
                {
                    License2<T> license = null;
                    try
                    {
                        // The current context is cleared and read back, so ReadLicenseContext
                        // works on whatever context LicenseManager supplies in its place, and the
                        // old context is then put back. Any exception, such as a malformed saved
                        // key, leaves license null so the resource search runs.
                        LicenseContext oldContext = LicenseManager.CurrentContext;
                        LicenseManager.CurrentContext = null;
                        license = ReadLicenseContext(LicenseManager.CurrentContext);
                        LicenseManager.CurrentContext = oldContext;
                    }
                    catch
                    {
                    }
                    if (license == null)
                    {
                        var context = Activator.CreateInstance<T>();
                        license = GetRunTimeLicenseNative(context);
                    }
                    if (license == null)
                    {
                        license = new License2<T>(null, true, DateTime.MinValue);
                    }
                    try
                    {
                        // Diagnostics run after the license is chosen and cannot change it,
                        // because every failure here is swallowed. GCFolder is filled in lazily
                        // because DiagnosticLog needs it before IsEnabled.
                        if (DiagnosticLog.GCFolder == null)
                        {
                            DiagnosticLog.GCFolder = GetGrapeCityFolder();
                        }
                        if (DiagnosticLog.IsEnabled())
                        {
                            DiagnosticLog.Write(Activator.CreateInstance<T>());
                        }
                    }
                    catch
                    {
                    }
                    _runTimeLicense = license;
                }
                return _runTimeLicense;
            }
        }

        #endregion

        #region ==== Methods ====

        internal static string GetGrapeCityFolder()
        {
            bool flag = true;
            // Unix, MacOSX and the value 128 use the per-user local data folder. Every other
            // platform uses the machine-wide common data folder.
            switch (Environment.OSVersion.Platform)
            {
                case PlatformID.Unix:
                case PlatformID.MacOSX:
                case (PlatformID)128:
                    flag = false;
                    break;
            }
            return Path.Combine(Environment.GetFolderPath(flag ? Environment.SpecialFolder.CommonApplicationData : Environment.SpecialFolder.LocalApplicationData), "GrapeCity");
        }

        private static License2<T> GetDesignTimeLicenseNative(T context)
        {
            string license = null;
            string data = null;
            string gciFolder = GetGrapeCityFolder();
            // Path.Combine makes .license a file name inside a folder named after the Guid, under
            // the fixed folder from GetGrapeCityFolder.
            string strFile = Path.Combine(gciFolder, context.Guid.ToString(), ".license");
            if (File.Exists(strFile))
            {
                license = File.ReadAllText(strFile);
                if (!string.IsNullOrEmpty(license))
                {
                    license = license.Trim();
                }
            }
            strFile = Path.Combine(gciFolder, context.Guid.ToString(), ".data");
            if (File.Exists(strFile))
            {
                data = File.ReadAllText(strFile);
                if (!string.IsNullOrEmpty(data))
                {
                    data = data.Trim();
                }
            }
            // A missing .data file, or one that does not parse, gives DateTime.MinValue as the
            // time restriction. The license text stays null when .license is absent. The second
            // constructor argument is false here, while every run-time path passes true.
            DateTime timeRestricted = ParseProductData(context.Guid, data);
            return new License2<T>(license, false, timeRestricted);
        }

        /// <summary>
        /// Derives a DateTime by XOR-ing the 16 bytes of data, which must parse as a Guid, with the
        /// product Guid's bytes. Each byte pair (2i, 2i+1) gives byte i of a 64-bit value: the XOR
        /// result when both halves agree, otherwise 0xFF. For example, pair XORs 0x3C and 0x3C give
        /// 0x3C, while 0x3C and 0x41 give 0xFF. The value goes through DateTime.FromBinary, and a
        /// bad Guid or out-of-range value yields DateTime.MinValue.
        /// </summary>
        private static DateTime ParseProductData(Guid guid, string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return DateTime.MinValue;
            }
            DateTime result = DateTime.MinValue;
            try
            {
                Guid guid2 = guid;
                Guid other = Guid.Parse(data);
                byte[] array = guid2.ToByteArray();
                byte[] array2 = other.ToByteArray();
                long num = 0L;
                for (int i = 0; i < 8; i++)
                {
                    long num2 = 255L;
                    byte b = (byte)(array[i * 2] ^ array2[i * 2]);
                    byte b2 = (byte)(array[i * 2 + 1] ^ array2[i * 2 + 1]);
                    if (b == b2)
                    {
                        num2 = b;
                    }
                    // Byte i is shifted to bits 8i to 8i+7, so pair 0 fills the lowest byte.
                    num |= (num2 & 255L) << 8 * i;
                }
                result = DateTime.FromBinary(num);
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Saves the design-time license text into context as "&lt;today as ToBinary&gt;;&lt;native
        /// data&gt;". ReadLicenseContext later requires exactly three ';'-separated fields, so the
        /// native data must contain exactly one ';' to be read back. Nothing is saved when there is
        /// no design-time license text.
        /// </summary>
        public static void WriteLicenseContext(LicenseContext context)
        {
            string nativeData = DesignTimeLicense.NativeData;
            if (string.IsNullOrEmpty(nativeData))
            {
                return;
            }
            List<string> list = new List<string>();
            list.Add(DateTime.Today.ToBinary().ToString(CultureInfo.InvariantCulture));
            list.Add(nativeData);
            string key = string.Join(";", list);
            // The key is registered against GuidTypeDelegator, whose AssemblyQualifiedName is the
            // product Guid. Contexts that key entries by that name therefore store it under the
            // Guid.
            context.SetSavedLicenseKey(new GuidTypeDelegator(), key);
        }

        /// <summary>
        /// Returns the license saved by WriteLicenseContext, or null. The key is looked up without
        /// an assembly first, then in each non-dynamic loaded assembly, and the first key found is
        /// taken. A key from an assembly that does not share the entry assembly's public key token
        /// is accepted only if T allows licenses in libraries or its features contain [plugin-lic].
        /// For "100;abc;def" the time restriction is DateTime.FromBinary(100) and the license text
        /// is "abc;def".
        /// </summary>
        private static License2<T> ReadLicenseContext(LicenseContext context)
        {
            bool flag = false;
            GuidTypeDelegator type = new GuidTypeDelegator();
            string text = context.GetSavedLicenseKey(type, null);
            if (string.IsNullOrEmpty(text))
            {
                var entryAssembly = Assembly.GetEntryAssembly();
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (assembly.IsDynamic)
                        continue;
                    text = context.GetSavedLicenseKey(type, assembly);
                    if (string.IsNullOrEmpty(text))
                        continue;
                    // A matching token counts as the application's own key, so flag stays false.
                    // With no entry assembly the token lookup gives an empty string, and the key
                    // is treated as a library key.
                    if (LicenseProvider2<T>.HasSamePublicKeyToken(assembly, entryAssembly))
                        break;
                    flag = true;
                    break;
                }
            }
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            var data = text.Split(new char[]
            {
                ';'
            });
            if (data.Length != 3)
            {
                return null;
            }
            // long.Parse throws on a non-numeric first field. RunTimeLicense catches that and
            // moves on to the embedded resources.
            var timeRestricted = DateTime.FromBinary(long.Parse(data[0], CultureInfo.InvariantCulture));
            var license = new License2<T>(data[1] + ";" + data[2], true, timeRestricted);
            if (flag)
            {
                if (new T().AllowLicenseInLibrary)
                {
                    return license;
                }
                string features = license.Features;
                if (!string.IsNullOrEmpty(features) && features.Contains("[plugin-lic]"))
                {
                    return license;
                }
                return null;
            }
            return license;
        }

        /// <summary>
        /// With an entry assembly, three searches run in order. First come the entry assembly's own
        /// resources with no invoker prefix. Next comes every loaded assembly, with target names
        /// required to carry the entry assembly's token or name as a prefix. Last comes every
        /// loaded assembly without a prefix, accepted only when T allows licenses in libraries or
        /// the features contain [plugin-lic]. Without an entry assembly, only that last search
        /// runs, and without the restriction.
        /// </summary>
        private static License2<T> GetRunTimeLicenseNative(T context)
        {
            Assembly entryAssembly = Assembly.GetEntryAssembly();
            if (entryAssembly != null)
            {
                License2<T> result = GetRunTimeLicenseNativeCore(context, entryAssembly, null);
                if (result != null)
                {
                    return result;
                }
                result = GetRunTimeLicenseNativeFromDomain(context, entryAssembly);
                if (result != null)
                {
                    return result;
                }
                result = GetRunTimeLicenseNativeFromDomain(context, null);
                if (result != null)
                {
                    if (context.AllowLicenseInLibrary)
                    {
                        return result;
                    }
                    string features = result.Features;
                    if (!string.IsNullOrEmpty(features) && features.Contains("[plugin-lic]"))
                    {
                        return result;
                    }
                }
                return null;
            }
            return GetRunTimeLicenseNativeFromDomain(context, null);
        }

        /// <summary>
        /// Loaded assemblies are tried in AppDomain order and the first match wins, so which
        /// assembly supplies the license depends on that order.
        /// </summary>
        private static License2<T> GetRunTimeLicenseNativeFromDomain(T context, Assembly invoker)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                License2<T> runTimeLicenseNativeCore = GetRunTimeLicenseNativeCore(context, a, invoker);
                if (runTimeLicenseNativeCore != null)
                {
                    return runTimeLicenseNativeCore;
                }
            }
            return null;
        }

        /// <summary>
        /// Only resources ending in .gclicx are read. A resource that throws while being read or
        /// parsed is skipped, and the loop stops at the first resource that yields a license.
        /// </summary>
        private static License2<T> GetRunTimeLicenseNativeCore(T context, Assembly a, Assembly invoker)
        {
            License2<T> license = null;
            if (a.IsDynamic)
            {
                return license;
            }
            string[] manifestResourceNames = a.GetManifestResourceNames();
            for (int i = 0; i < manifestResourceNames.Length; i++)
            {
                string text = manifestResourceNames[i];
                if (text.EndsWith(".gclicx", StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        Stream manifestResourceStream = a.GetManifestResourceStream(text);
                        license = GetRunTimeLicenseNativeFromStream(context, a, invoker, manifestResourceStream);
                    }
                    catch
                    {
                    }
                    if (license != null)
                    {
                        break;
                    }
                }
            }
            return license;
        }

        /// <summary>
        /// Reads every line, then takes the first non-empty line that begins with the product Guid
        /// in its default hyphenated form, comparing without regard to case.
        /// </summary>
        private static License2<T> GetRunTimeLicenseNativeFromStream(T context, Assembly targetAssembly, Assembly invoker, Stream stream)
        {
            List<string> list = new List<string>();
            using (StreamReader streamReader = new StreamReader(stream))
            {
                while (!streamReader.EndOfStream)
                {
                    list.Add(streamReader.ReadLine());
                }
            }
            string str = context.Guid.ToString();
            string data = null;
            foreach (string text in list)
            {
                if (!string.IsNullOrEmpty(text) && text.StartsWith(str, StringComparison.OrdinalIgnoreCase))
                {
                    data = text;
                    break;
                }
            }
            if (!string.IsNullOrEmpty(data))
            {
                return ParseNativeLicenseData(targetAssembly, invoker, data);
            }
            return null;
        }

        /// <summary>
        /// A license line must have exactly five ';'-separated fields: the Guid, a ToBinary time
        /// restriction, a Base64 UTF-8 target name, and two fields that are joined back together as
        /// the native data. For "&lt;guid&gt;;100;TGli;x;y" the target name is Lib and the native
        /// data is x;y.
        /// </summary>
        private static License2<T> ParseNativeLicenseData(Assembly assembly, Assembly invoker, string data)
        {
            string[] array = data.Split(new char[]
            {
                ';'
            });
            if (array.Length != 5)
            {
                return null;
            }
            DateTime timeRestricted = DateTime.FromBinary(long.Parse(array[1], CultureInfo.InvariantCulture));
            string text = Encoding.UTF8.GetString(Convert.FromBase64String(array[2]));
            string nativeData = array[3] + ";" + array[4];
            if (VerifyTargetName(assembly, invoker, text))
            {
                return new License2<T>(nativeData, true, timeRestricted);
            }
            // Second chance: the name matches the carrying assembly without the invoker prefix,
            // and both assemblies share a non-empty public key token.
            if (invoker != null && VerifyTargetName(assembly, null, text) && HasSamePublicKeyToken(assembly, invoker))
            {
                return new License2<T>(nativeData, true, timeRestricted);
            }
            return null;
        }

        /// <summary>
        /// With an invoker, the target name must start with "&lt;invoker token&gt;." or, failing
        /// that, "&lt;invoker simple name&gt;.", and that prefix is stripped; otherwise the result
        /// is false. The remainder matches if it equals the carrying assembly's token or, after
        /// RemoveFileSuffix, the file name of a module or the executable. Example: with invoker
        /// App, target App.Lib and carrying module Lib.dll, both sides reduce to Lib and match.
        /// </summary>
        private static bool VerifyTargetName(Assembly assembly, Assembly invoker, string targetName)
        {
            if (invoker != null)
            {
                bool flag = false;
                var invokerPublicKeyToken = GetAssemblyPublicKeyToken(invoker);
                if (!string.IsNullOrEmpty(invokerPublicKeyToken))
                {
                    flag = RemoveTargetPrefix(ref targetName, invokerPublicKeyToken);
                }
                if (!flag)
                {
                    var name = invoker.GetName().Name;
                    if (!string.IsNullOrEmpty(name))
                    {
                        flag = RemoveTargetPrefix(ref targetName, name);
                    }
                }
                if (!flag)
                {
                    return false;
                }
            }
            var assemblyPublicKeyToken = GetAssemblyPublicKeyToken(assembly);
            if (!string.IsNullOrEmpty(assemblyPublicKeyToken) && targetName.Equals(assemblyPublicKeyToken, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return VerifyTargetNameByFileName(assembly, targetName);
        }

        private static bool VerifyTargetNameByFileName(Assembly assembly, string targetName)
        {
            targetName = RemoveFileSuffix(targetName);
            // An entry assembly with no CodeBase is compared against the file name of the first
            // command-line argument, so a path ending in App.exe gives App.
            if (string.IsNullOrEmpty(assembly.GetName().CodeBase) && assembly == Assembly.GetEntryAssembly())
            {
                string[] commandLineArgs = Environment.GetCommandLineArgs();
                if (string.Compare(RemoveFileSuffix(new FileInfo(commandLineArgs[0]).Name), targetName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }
            Module[] loadedModules = assembly.GetLoadedModules();
            for (int i = 0; i < loadedModules.Length; i++)
            {
                string text = RemoveFileSuffix(loadedModules[i].Name);
                // Module names wrapped in angle brackets fall back to the module's ScopeName.
                if (text.StartsWith("<") && text.EndsWith(">"))
                {
                    text = RemoveFileSuffix(loadedModules[i].ScopeName);
                }
                if (string.Compare(text, targetName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the token as uppercase hex without separators, so bytes 0xB7 0x7A give B77A. An
        /// unsigned assembly or any exception, including a null assembly, gives an empty string.
        /// </summary>
        private static string GetAssemblyPublicKeyToken(Assembly assembly)
        {
            try
            {
                byte[] publicKeyToken = assembly.GetName().GetPublicKeyToken();
                if (publicKeyToken != null && publicKeyToken.Length != 0)
                {
                    return BitConverter.ToString(publicKeyToken).Replace("-", string.Empty);
                }
            }
            catch
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns false whenever the first assembly has no token, so two unsigned assemblies never
        /// count as matching. The comparison ignores case.
        /// </summary>
        private static bool HasSamePublicKeyToken(Assembly assembly1, Assembly assembly2)
        {
            var pubKeyToken1 = GetAssemblyPublicKeyToken(assembly1);
            if (!string.IsNullOrEmpty(pubKeyToken1))
            {
                var pubKeyToken2 = GetAssemblyPublicKeyToken(assembly2);
                if (string.Compare(pubKeyToken1, pubKeyToken2, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Strips "&lt;prefix&gt;." case-insensitively from targetName and reports whether it did.
        /// An empty prefix counts as a match and leaves the name unchanged.
        /// </summary>
        private static bool RemoveTargetPrefix(ref string targetName, string prefix)
        {
            if (string.IsNullOrEmpty(prefix))
            {
                return true;
            }
            string text = prefix + ".";
            if (targetName.StartsWith(text, StringComparison.OrdinalIgnoreCase))
            {
                targetName = targetName.Substring(text.Length);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Drops one trailing .exe or .dll in any case: Foo.DLL gives Foo, and a.dll.exe gives
        /// a.dll.
        /// </summary>
        private static string RemoveFileSuffix(string name)
        {
            if (name.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) || name.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
            {
                name = name.Substring(0, name.Length - 4);
            }
            return name;
        }

        #endregion

        /// <summary>
        /// Wraps typeof(T) but reports the product Guid as its AssemblyQualifiedName, so saved keys
        /// are stored and looked up by that Guid.
        /// </summary>
        private class GuidTypeDelegator : TypeDelegator
        {
            public override string AssemblyQualifiedName
            {
                get { return Activator.CreateInstance<T>().Guid.ToString(); }
            }

            public GuidTypeDelegator() : base(typeof(T))
            {
            }
        }
    }
}
