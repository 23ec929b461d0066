/*
 * Finds and caches, per thread, a design-time and a run-time ProductLicense for product T. The
 * design-time license reads a serial file and a shared data file from a per-product folder under
 * GetGrapeCityFolder. The run-time license first tries a key saved in the LicenseContext, the
 * format that WriteLicenseContext writes. It then scans embedded ".gclicx" resources of the entry
 * assembly and the loaded assemblies, accepting a line only when its target name matches the
 * carrying assembly by public key token or file name. When nothing is found, an empty run-time
 * license is cached, so the search runs once per thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Security.Cryptography;

namespace GrapeCity.ActiveReports.Win.Internal
{
    /// <summary>
    /// Represents base class for licensing.
    /// 
    /// It will get a valid license from following sources:
    /// 
    /// DesignTimeLicense:
    /// 
    ///   Local license file (.license) and shared data file (.data) in GrapeCity folder. (shared by all AppDomains)
    ///   
    /// RunTimeLicense:
    /// 
    ///   The LicenseContext component model. (per AppDomain, not shared between AppDomains)
    ///   A ".gclicx" license resource in main application or in libraries.
    /// </summary>
    /// <typeparam name="T">GrapeCity product license activator.</typeparam>
    internal static class LicenseLoader<T> where T : ProductBase, new()
    {
        /// <summary>
        /// ThreadStatic, so each thread starts with null and repeats the file or resource search on
        /// its first read.
        /// </summary>
        [ThreadStatic]
        private static ProductLicense<T> _designTimeLicense;

        [ThreadStatic]
        private static ProductLicense<T> _runTimeLicense;

        public static ProductLicense<T> DesignTimeLicense
        {
            get
            {
                // The result is non-null even when no serial was found, so once computed it is
                // never re-read on this thread, even if the files change.
                if (_designTimeLicense == null)
                    _designTimeLicense = GetDesignTimeLicenseNative(new T());
                return _designTimeLicense;
            }
        }

        public static ProductLicense<T> RunTimeLicense
        {
            get
            {
                if (_runTimeLicense == null)
                {
                    ProductLicense<T> loader = null;
                    // Any exception from the context lookup, including a malformed saved key, is
                    // swallowed, and the resource search below takes over.
                    try
                    {
                        var backContext = LicenseManager.CurrentContext;
                        LicenseManager.CurrentContext = null;
                        loader = ReadLicenseContext(LicenseManager.CurrentContext);
                        LicenseManager.CurrentContext = backContext;
                    }
                    catch
                    { }
                    if (loader == null)
                        loader = GetRunTimeLicenseNative(new T());
                    // Falls back to a license with a null serial, which VerifyLicense reports as
                    // NoLicense; caching it keeps the resource scan from repeating.
                    if (loader == null)
                    {
                        loader = new ProductLicense<T>(null, true, DateTime.MinValue);
                    }

                    try
                    {
                        // GCFolder must be set before LicenseLog.IsEnabled builds a path from it;
                        // logging failures are swallowed so they cannot change the returned
                        // license.
                        if (LicenseLog.GCFolder == null)
                        {
                            LicenseLog.GCFolder = GetGrapeCityFolder();
                        }
                        if (LicenseLog.IsEnabled())
                        {
                            LicenseLog.Write(new T());
                        }
                    }
                    catch
                    { }

                    _runTimeLicense = loader;
                }
                return _runTimeLicense;
            }
        }

        internal static string GetGrapeCityFolder()
        {
            // Platforms other than MacOSX, Unix and PlatformID value 128 use the machine-wide
            // common application data folder; those three use the per-user local application data
            // folder.
            bool localApp = true;
            switch (Environment.OSVersion.Platform)
            {
                case PlatformID.MacOSX:
                case PlatformID.Unix:
                case (PlatformID)128:
                    localApp = false;
                    break;
                default:
                    break;
            }
            return Path.Combine(Environment.GetFolderPath(localApp ? Environment.SpecialFolder.CommonApplicationData : Environment.SpecialFolder.LocalApplicationData), "GrapeCity");
        }

        private static ProductLicense<T> GetDesignTimeLicenseNative(T product)
        {
            string serialData = null;
            string sharedData = null;
            var folder = GetGrapeCityFolder();
            // Because ".license" is its own Path.Combine segment, this is a file named ".license"
            // inside a folder named by the product Guid.
            var licenseFile = Path.Combine(folder, product.Guid.ToString(), ".license");
            if (File.Exists(licenseFile))
            {
                serialData = File.ReadAllText(licenseFile);
                if (!string.IsNullOrEmpty(serialData))
                    serialData = serialData.Trim();
            }

            var sharedDataFile = Path.Combine(folder, product.Guid.ToString(), ".data");
            if (File.Exists(sharedDataFile))
            {
                sharedData = File.ReadAllText(sharedDataFile);
                if (!string.IsNullOrEmpty(sharedData))
                    sharedData = sharedData.Trim();
            }

            // A missing, empty or unparsable shared data file gives DateTime.MinValue as the base
            // date.
            DateTime baseDate = ParseProductData(product.Guid, sharedData);
            return new ProductLicense<T>(serialData, false, baseDate);
        }

        /// <summary>
        /// Recovers a DateTime packed into a second Guid by XOR against the product Guid. Byte
        /// pairs (0,1), (2,3) up to (14,15) of both Guids are XORed. When both bytes of a pair give
        /// the same value, it becomes byte i of a little-endian 64-bit number; otherwise 0xFF is
        /// used. For example, pair XORs of 0x12 and 0x12 at i = 0 put 0x12 in bits 0–7. Any
        /// exception from Guid.Parse or DateTime.FromBinary returns DateTime.MinValue.
        /// </summary>
        private static DateTime ParseProductData(Guid guid, string sharedData)
        {
            if (string.IsNullOrEmpty(sharedData))
                return DateTime.MinValue;
            var baseDate = DateTime.MinValue;
            try
            {
                var keyA = guid;
                var keyB = Guid.Parse(sharedData);
                var aa = keyA.ToByteArray();
                var bb = keyB.ToByteArray();
                long num = 0;
                for (int i = 0; i < 8; i++)
                {
                    long s = 0xff;
                    if ((aa[i * 2] ^ bb[i * 2]) == (aa[i * 2 + 1] ^ bb[i * 2 + 1]))
                        s = (byte)(aa[i * 2] ^ bb[i * 2]);
                    num |= ((s & 0xFF) << (8 * i));
                }
                baseDate = DateTime.FromBinary(num);
            }
            catch
            {
            }
            return baseDate;
        }

        /// <summary>
        /// Saves "todayBinary;serial" under the product's LicenseKeyType. The design-time serial is
        /// itself "payload;signature", so the saved value has the three ';' parts that
        /// ReadLicenseContext requires. Nothing is saved when there is no design-time serial.
        /// </summary>
        public static void WriteLicenseContext(LicenseContext context)
        {
            var serialData = DesignTimeLicense.NativeData;
            if (string.IsNullOrEmpty(serialData))
                return;
            var items = new List<string>();
            items.Add(DateTime.Today.ToBinary().ToString(CultureInfo.InvariantCulture));
            items.Add(serialData);
            var value = string.Join(";", items);
            context.SetSavedLicenseKey(new LicenseKeyType(), value);
        }

        private static ProductLicense<T> ReadLicenseContext(LicenseContext context)
        {
            var usingVS = false;
            var cloak = new LicenseKeyType();
            // First looks up a key saved without an assembly. Only if that is empty are the loaded
            // non-dynamic assemblies tried in load order, and the first one holding a key wins.
            var value = context.GetSavedLicenseKey(cloak, null);
            if (string.IsNullOrEmpty(value))
            {
                //Modified to support multi-hosting designers.
                var entryAssembly = Assembly.GetEntryAssembly();
                //for multiple designers
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    //ignore dynamic assemblies
                    if (asm.IsDynamic)
                        continue;
                    value = context.GetSavedLicenseKey(cloak, asm);
                    if (string.IsNullOrEmpty(value))
                        continue;
                    // A key from an assembly that shares the entry assembly's public key token is
                    // accepted like the unscoped key. Any other source sets usingVS, which later
                    // requires AllowLicenseInLibrary or a "[plugin-lic]" feature.
                    if (HasSamePublicKeyToken(asm, entryAssembly))
                        break;
                    usingVS = true;
                    break;
                }
            }
            if (string.IsNullOrEmpty(value))
                return null;
            var items = value.Split(';');
            if (items.Length != 3)
                return null;
            // Item 0 is the saved base date in DateTime binary form, and items 1 and 2 rejoin into
            // the signed serial. A non-numeric item 0 throws, which RunTimeLicense catches.
            var baseDate = DateTime.FromBinary(long.Parse(items[0], CultureInfo.InvariantCulture));
            var loader = new ProductLicense<T>(items[1] + ";" + items[2], true, baseDate);
            if (usingVS)
            {
                if (new T().AllowLicenseInLibrary)
                    return loader;
                // Features comes from the decoded payload only after its signature verifies, so
                // the marker counts only in a correctly signed license.
                var feture = loader.Features;
                if (!string.IsNullOrEmpty(feture) && feture.Contains("[plugin-lic]"))
                    return loader;
                return null;
            }
            return loader;
        }

        /// <summary>
        /// Search order when an entry assembly exists: first the entry assembly's own resources,
        /// with no name prefix required. Next, every loaded assembly, whose target must carry the
        /// entry assembly's token or name as a prefix. Last, every loaded assembly without that
        /// prefix, accepted only for AllowLicenseInLibrary products or a "[plugin-lic]" feature.
        /// Without an entry assembly, only the unprefixed scan of all assemblies runs.
        /// </summary>
        private static ProductLicense<T> GetRunTimeLicenseNative(T product)
        {
            var entryAssembly = Assembly.GetEntryAssembly();
            if (entryAssembly != null)
            {
                var loader = GetRunTimeLicenseNativeCore(product, entryAssembly, null);
                if (loader != null)
                    return loader;

                loader = GetRunTimeLicenseNativeFromDomain(product, entryAssembly);
                if (loader != null)
                    return loader;

                //get plugin license from .gclicx
                loader = GetRunTimeLicenseNativeFromDomain(product, null);
                if (loader != null)
                {
                    if (product.AllowLicenseInLibrary)
                        return loader;
                    var feture = loader.Features;
                    if (!string.IsNullOrEmpty(feture) && feture.Contains("[plugin-lic]"))
                        return loader;
                }
                return null;

            }
            else
            {
                return GetRunTimeLicenseNativeFromDomain(product, null);
            }
        }

        /// <summary>
        /// Returns the first match in AppDomain load order; entryAssembly is passed through and
        /// decides whether target names must carry the entry prefix.
        /// </summary>
        private static ProductLicense<T> GetRunTimeLicenseNativeFromDomain(T product, Assembly entryAssembly)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                var loader = GetRunTimeLicenseNativeCore(product, asm, entryAssembly);
                if (loader != null)
                    return loader;
            }
            return null;
        }

        private static ProductLicense<T> GetRunTimeLicenseNativeCore(T product, Assembly asm, Assembly entryAssembly)
        {
            ProductLicense<T> loader = null;
            if (!asm.IsDynamic)
            {
                var names = asm.GetManifestResourceNames();
                for (int i = 0; i < names.Length; i++)
                {
                    string name = names[i];
                    if (name.EndsWith(@".gclicx", StringComparison.OrdinalIgnoreCase))
                    {
                        // An exception while reading or parsing one resource is ignored and the
                        // next ".gclicx" resource is tried; the first resource that yields a
                        // license ends the loop.
                        try
                        {
                            var stream = asm.GetManifestResourceStream(name);
                            loader = GetRunTimeLicenseNativeFromStream(product, asm, entryAssembly, stream);
                        }
                        catch
                        { }
                        if (loader != null)
                            break;
                    }
                }
            }
            return loader;
        }

        /// <summary>
        /// Reads every line but uses only the first non-empty line that starts, ignoring case, with
        /// the product Guid string; lines for other products are skipped.
        /// </summary>
        private static ProductLicense<T> GetRunTimeLicenseNativeFromStream(T product, Assembly asm, Assembly entryAssembly, Stream stream)
        {
            var items = new List<string>();
            using (var sr = new StreamReader(stream))
            {
                while (!sr.EndOfStream)
                {
                    items.Add(sr.ReadLine());
                }
            }
            var guidString = product.Guid.ToString();
            string currentSource = null;
            foreach (var item in items)
            {
                if (string.IsNullOrEmpty(item) || !item.StartsWith(guidString, StringComparison.OrdinalIgnoreCase))
                    continue;
                currentSource = item;
                break;
            }
            if (!string.IsNullOrEmpty(currentSource))
            {
                return ParseNativeLicenseData(asm, entryAssembly, currentSource);
            }
            return null;
        }

        /// <summary>
        /// A line must have exactly five ';' fields: product Guid, base date in DateTime binary
        /// form, base64 UTF-8 target name, then payload and signature, which are rejoined as the
        /// serial. It is accepted first if the target names the carrying assembly with the entry
        /// prefix. Failing that, and only when an entry assembly exists, an unprefixed target is
        /// also accepted if the carrying assembly shares the entry assembly's public key token.
        /// </summary>
        private static ProductLicense<T> ParseNativeLicenseData(Assembly targetAssembly, Assembly entryAssembly, string currentSource)
        {
            var items = currentSource.Split(';');
            if (items.Length != 5)
                return null;

            // long.Parse and Convert.FromBase64String throw on malformed fields;
            // GetRunTimeLicenseNativeCore catches this and moves on.
            var baseDate = DateTime.FromBinary(long.Parse(items[1], CultureInfo.InvariantCulture));
            var target = Encoding.UTF8.GetString(Convert.FromBase64String(items[2]));
            var serial = items[3] + ";" + items[4];
            if (VerifyTargetName(targetAssembly, entryAssembly, target))
            {
                return new ProductLicense<T>(serial, true, baseDate);
            }
            else if (entryAssembly != null)
            {
                if (VerifyTargetName(targetAssembly, null, target) && HasSamePublicKeyToken(targetAssembly, entryAssembly))
                {
                    return new ProductLicense<T>(serial, true, baseDate);
                }
            }
            return null;
        }

        /// <summary>
        /// With an entry assembly, the target must begin with "token." or "name." of the entry
        /// assembly; that prefix is cut off, otherwise the result is false. The rest must equal the
        /// original assembly's token, ignoring case, or match its file name. Example: entry name
        /// "App" and target "App.Lib.dll" leave "Lib.dll", which is compared as "Lib".
        /// </summary>
        private static bool VerifyTargetName(Assembly originalAssembly, Assembly entryAssembly, string targetName)
        {
            if (entryAssembly != null)
            {
                bool hasPrefix = false;

                string entryToken = GetAssemblyPublicKeyToken(entryAssembly);
                if (!string.IsNullOrEmpty(entryToken))
                {
                    hasPrefix = RemoveTargetPrefix(ref targetName, entryToken);
                }
                if (!hasPrefix)
                {
                    string entryFileName = entryAssembly.GetName().Name;
                    if (!string.IsNullOrEmpty(entryFileName))
                    {
                        hasPrefix = RemoveTargetPrefix(ref targetName, entryFileName);
                    }
                }
                if (!hasPrefix)
                    return false;
            }

            string token = GetAssemblyPublicKeyToken(originalAssembly);
            if (!string.IsNullOrEmpty(token) && targetName.Equals(token, StringComparison.OrdinalIgnoreCase))
                return true;

            return VerifyTargetNameByFileName(originalAssembly, targetName);
        }

        private static bool VerifyTargetNameByFileName(Assembly originalAssembly, string targetName)
        {
            // For an assembly without a CodeBase, the entry assembly is matched against the file
            // name of the first command-line argument.
            targetName = RemoveFileSuffix(targetName);

            if (string.IsNullOrEmpty(originalAssembly.GetName().CodeBase))
            {
                var entryAssembly = Assembly.GetEntryAssembly();
                if (originalAssembly == entryAssembly)
                {
                    if (string.Compare(RemoveFileSuffix(new FileInfo(Environment.GetCommandLineArgs()[0]).Name), targetName, StringComparison.OrdinalIgnoreCase) == 0)
                        return true;
                }
            }

            foreach (var module in originalAssembly.GetLoadedModules())
            {
                var moduleName = RemoveFileSuffix(module.Name);
                // Module names wrapped in '<' and '>' are not file names, so ScopeName is compared
                // instead.
                if (moduleName.StartsWith(@"<") && moduleName.EndsWith(@">"))
                {
                    moduleName = RemoveFileSuffix(module.ScopeName);
                }
                if (string.Compare(moduleName, targetName, StringComparison.OrdinalIgnoreCase) == 0)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Gives the token as uppercase hex without dashes; for example, bytes 0xAB,0x01 give
        /// "AB01". An assembly without a token, or any exception, gives an empty string.
        /// </summary>
        private static string GetAssemblyPublicKeyToken(Assembly targetAssembly)
        {
            try
            {
                var keyToken = targetAssembly.GetName().GetPublicKeyToken();
                if (!(keyToken == null || keyToken.Length == 0))
                    return BitConverter.ToString(keyToken).Replace("-", string.Empty);
            }
            catch
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns false whenever the first assembly has no token, so two unsigned assemblies never
        /// count as matching.
        /// </summary>
        private static bool HasSamePublicKeyToken(Assembly originalAssembly, Assembly entryAssembly)
        {
            string maintoken = GetAssemblyPublicKeyToken(originalAssembly);
            if (!string.IsNullOrEmpty(maintoken))
            {
                string libtoken = GetAssemblyPublicKeyToken(entryAssembly);
                if (string.Compare(maintoken, libtoken, StringComparison.OrdinalIgnoreCase) == 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Adds a '.' separator before matching, so "App" matches "App.Lib" but not "AppLib". An
        /// empty prefix counts as matched and leaves target unchanged.
        /// </summary>
        private static bool RemoveTargetPrefix(ref string target, string prefix)
        {
            if (string.IsNullOrEmpty(prefix))
                return true;
            prefix = prefix + ".";
            if (target.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                target = target.Substring(prefix.Length);
                return true;
            }
            return false;
        }

        private static string RemoveFileSuffix(string fileName)
        {
            // Only ".exe" and ".dll" are removed, ignoring case: "Lib.DLL" becomes "Lib", and any
            // other name is returned as given.
            if (fileName.EndsWith(@".exe", StringComparison.OrdinalIgnoreCase)
                || fileName.EndsWith(@".dll", StringComparison.OrdinalIgnoreCase))
            {
                fileName = fileName.Substring(0, fileName.Length - 4);
            }
            return fileName;
        }

        /// <summary>
        /// Wraps T as a Type whose AssemblyQualifiedName is the product Guid string, so a
        /// LicenseContext that names saved keys by that property files them under the Guid.
        /// </summary>
        private class LicenseKeyType : TypeDelegator
        {
            public LicenseKeyType()
                : base(typeof(T))
            {
            }

            public override string AssemblyQualifiedName
            {
                get
                {
                    var product = new T();
                    return product.Guid.ToString();
                }
            }
        }
    }
}
