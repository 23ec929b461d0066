/*
 * Finds the license for product type T0 and caches it separately on each thread. The design-time
 * license comes from a .license file and a .data file in a folder named by the product GUID. The
 * run-time license comes from a key saved in the default LicenseContext, or else from product-GUID
 * lines in embedded .gclicx resources of loaded assemblies. Each resource line names a target that
 * is matched against public key tokens, assembly names and module file names before a
 * ProductLicense2 is built. WriteLicenseContext saves the design-time license in the three-part
 * form that ReadLicenseContext parses back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using GrapeCity.ActiveReports.Viewer.Win.Internal;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
    internal static class LicenseProvider2<T0> where T0 : LicenseDefinition, new()
    {
        /// <summary>
        /// ThreadStatic means each thread starts with null and resolves its own copy. A lookup done
        /// on one thread is repeated on another.
        /// </summary>
        [ThreadStatic]
        private static ProductLicense2<T0> _designTimeLicense;
        [ThreadStatic]
        private static ProductLicense2<T0> _runTimeLicense;

        /// <summary>
        /// Gets a license for design time.
        /// </summary>
        public static ProductLicense2<T0> DesignTimeLicense {
            get {
                // Built once per thread. A missing file just gives a license with null or empty
                // text, which ProductLicense2.VerifyLicense reports as no license.
                if (_designTimeLicense == null) {
                    _designTimeLicense = GetDesignTimeLicenseNative(new T0());
                }
                return _designTimeLicense;
            }
        }

        /// <summary>
        /// Gets a license for run time.
        /// </summary>
        public static ProductLicense2<T0> RunTimeLicense {
            // The fallback order is: the saved context key, then embedded .gclicx resources, then
            // an empty run-time license. Because the empty license is stored too, a failed lookup
            // is not retried on this thread.
            get {
                if (_runTimeLicense == null) {
                    ProductLicense2<T0> license = null;
                    try {
                        // Clearing CurrentContext makes its getter supply the default run-time
                        // context, so the saved key is read from that context rather than
                        // whichever was current. The previous context is then put back.
                        var prevContext = LicenseManager.CurrentContext;
                        LicenseManager.CurrentContext = null;
                        license = ReadLicenseContext(LicenseManager.CurrentContext);
                        LicenseManager.CurrentContext = prevContext;
                    }
                    catch {
                        // Ignore any exception occured in this process.
                    }
                    if (license == null) {
                        license = GetRunTimeLicenseNative(new T0());
                    }
                    // A null license reaches this point only when both sources found nothing. The
                    // resulting NativeData is null, so callers get a NoLicense state instead of a
                    // null reference.
                    if (license == null) {
                        license = new ProductLicense2<T0>(null, true, DateTime.MinValue);
                    }
                    // Logging is best effort: a failure to resolve the folder or to write the log
                    // never stops the license from being returned.
                    try {
                        if (LicenseLogger.GCFolder == null) {
                            LicenseLogger.GCFolder = GetGrapeCityFolder();
                        }
                        if (LicenseLogger.IsEnabled()) {
                            LicenseLogger.Write(new T0());
                        }
                    }
                    catch {
                    }
                    _runTimeLicense = license;
                }
                return _runTimeLicense;
            }
        }

        /// <summary>
        /// The Windows choice is made by elimination. Unix, MacOSX and the extra numeric platform
        /// value select the per-user local folder, and every other platform selects the shared
        /// common folder.
        /// </summary>
        internal static string GetGrapeCityFolder() {
            var isWindows = true;
            switch (Environment.OSVersion.Platform) {
                case PlatformID.Unix:
                case PlatformID.MacOSX:
                case (PlatformID)128:
                    isWindows = false;
                    break;
            }
            return Path.Combine(Environment.GetFolderPath(isWindows ? Environment.SpecialFolder.CommonApplicationData : Environment.SpecialFolder.LocalApplicationData), "GrapeCity");
        }

        private static ProductLicense2<T0> GetDesignTimeLicenseNative(T0 product) {
            string licenseText = null;
            string productData = null;

            var gcFolder = GetGrapeCityFolder();
            // Path.Combine with these parts gives a file literally named .license inside a folder
            // named after the product GUID string.
            var licenseName = Path.Combine(gcFolder, product.Guid.ToString(), ".license");
            if (File.Exists(licenseName)) {
                licenseText = File.ReadAllText(licenseName);
                if (!string.IsNullOrEmpty(licenseText)) {
                    licenseText = licenseText.Trim();
                }
            }
            var dataName = Path.Combine(gcFolder, product.Guid.ToString(), ".data");
            if (File.Exists(dataName)) {
                productData = File.ReadAllText(dataName);
                if (!string.IsNullOrEmpty(productData)) {
                    productData = productData.Trim();
                }
            }
            // An empty or unreadable .data file gives DateTime.MinValue as the base date.
            var baseDate = ParseProductData(product.Guid, productData);
            var license = new ProductLicense2<T0>(licenseText, false, baseDate);
            return license;
        }

        /// <summary>
        /// Derives a base date from two GUIDs. Each of the 8 byte pairs is XORed with the product
        /// GUID's bytes. If both XORs in a pair agree, that value becomes byte i of a little-endian
        /// long; otherwise 0xff is used. For example, pair 0 XORing to 0x12 and 0x12 sets the low
        /// byte to 0x12, while 0x12 and 0x34 set it to 0xff. Any GUID-parse or FromBinary failure
        /// leaves DateTime.MinValue.
        /// </summary>
        private static DateTime ParseProductData(Guid productGuid, string data) {
            if (string.IsNullOrEmpty(data)) return DateTime.MinValue;
            var baseDate = DateTime.MinValue;
            try {
                var baseGuid = productGuid;
                var targetGuid = Guid.Parse(data);
                var baseBytes = baseGuid.ToByteArray();
                var targetBytes = targetGuid.ToByteArray();
                long val = 0;
                for (var i = 0; i < 8; i++) {
                    long itemval = 0xff;
                    if ((baseBytes[i * 2] ^ targetBytes[i * 2]) == (baseBytes[i * 2 + 1] ^ targetBytes[i * 2 + 1])) {
                        itemval = (byte)(baseBytes[i * 2] ^ targetBytes[i * 2]);
                    }
                    val |= (itemval & 0xff) << (8 * i);
                }
                baseDate = DateTime.FromBinary(val);
            }
            catch {
                // Ignore any parse problems.
            }
            return baseDate;
        }

        /// <summary>
        /// Stores "todayBinary;payload;signature", because NativeData already holds
        /// "payload;signature". ReadLicenseContext later turns the first part back into BaseDate.
        /// Nothing is saved when there is no design-time license text.
        /// </summary>
        public static void WriteLicenseContext(LicenseContext context) {
            var licenseKey = DesignTimeLicense.NativeData;
            if (string.IsNullOrEmpty(licenseKey)) {
                return;
            }
            var items = new List<string>();
            items.Add(DateTime.Today.ToBinary().ToString(CultureInfo.InvariantCulture));
            items.Add(licenseKey);
            var data = string.Join(";", items);
            context.SetSavedLicenseKey(new ProductTypeProxy(), data);
        }

        /// <summary>
        /// The first lookup passes no assembly. If that gives nothing, the loaded non-dynamic
        /// assemblies are tried in order, and the first one with a saved key ends the scan.
        /// </summary>
        private static ProductLicense2<T0> ReadLicenseContext(LicenseContext context) {
            bool exportLib = false;
            var td = new ProductTypeProxy();
            var data = context.GetSavedLicenseKey(td, null);
            if (string.IsNullOrEmpty(data)) {
                var asm1 = Assembly.GetEntryAssembly();
                foreach (var asm2 in AppDomain.CurrentDomain.GetAssemblies()) {
                    if (!asm2.IsDynamic) {
                        data = context.GetSavedLicenseKey(td, asm2);
                        if (!string.IsNullOrEmpty(data)) {
                            // A key held by an assembly whose public key token differs from the
                            // entry assembly's is treated as exported from a library. An unsigned
                            // holder, or a null entry assembly, counts as different.
                            if (HasSamePublicKeyToken(asm2, asm1)) {
                                break;
                            }
                            else {
                                exportLib = true;
                                break;
                            }
                        }
                    }
                }
            }
            if (string.IsNullOrEmpty(data)) {
                return null;
            }
            var items = data.Split(';');
            // Only three parts are accepted: the date and the two halves of the license.
            // long.Parse failures are not caught here but by the caller in RunTimeLicense.
            if (items.Length != 3) {
                return null;
            }
            var baseDate = DateTime.FromBinary(long.Parse(items[0], CultureInfo.InvariantCulture));
            var license = new ProductLicense2<T0>(items[1] + ";" + items[2], true, baseDate);
            // A library-held key is kept only if the product allows licenses in libraries, or if
            // the signature-verified feature text contains [plugin-lic].
            if (exportLib) {
                var defaultProduct = new T0();
                if (defaultProduct.AllowLicenseInLibrary) {
                    return license;
                }
                var features = license.Features;
                if (!string.IsNullOrEmpty(features) && features.Contains("[plugin-lic]")) {
                    return license;
                }
                return null;
            }
            return license;
        }

        /// <summary>
        /// With an entry assembly, three steps are tried in turn. First, the entry assembly's own
        /// resources with no target prefix. Next, every loaded assembly, with the target prefixed
        /// by the entry assembly's token or name. Last, every loaded assembly unconstrained, which
        /// is accepted only under the library-license rule. Without an entry assembly, only the
        /// unconstrained scan runs, and its result is returned as is.
        /// </summary>
        private static ProductLicense2<T0> GetRunTimeLicenseNative(T0 product) {
            var entryAssembly = Assembly.GetEntryAssembly();
            if (entryAssembly != null) {
                var license = GetRunTimeLicenseNativeCore(product, entryAssembly, null);
                if (license != null) {
                    return license;
                }
                license = GetRunTimeLicenseNativeFromDomain(product, entryAssembly);
                if (license != null) {
                    return license;
                }
                license = GetRunTimeLicenseNativeFromDomain(product, null);
                if (license != null) {
                    if (product.AllowLicenseInLibrary) {
                        return license;
                    }
                    var features = license.Features;
                    if (!string.IsNullOrEmpty(features) && features.Contains("[plugin-lic]")) {
                        return license;
                    }
                }
                return null;
            }
            return GetRunTimeLicenseNativeFromDomain(product, null);
        }

        /// <summary>
        /// Returns the first license found in load order. A null entryAssembly means no entry
        /// prefix is required on the target.
        /// </summary>
        private static ProductLicense2<T0> GetRunTimeLicenseNativeFromDomain(T0 product, Assembly entryAssembly) {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies()) {
                var license = GetRunTimeLicenseNativeCore(product, assembly, entryAssembly);
                if (license != null) {
                    return license;
                }
            }
            return null;
        }

        /// <summary>
        /// Within one assembly, the first .gclicx resource that yields a license wins. A resource
        /// that throws while being read or parsed is skipped.
        /// </summary>
        private static ProductLicense2<T0> GetRunTimeLicenseNativeCore(T0 product, Assembly eachAssembly, Assembly entryAssembly) {
            ProductLicense2<T0> license = null;
            if (eachAssembly.IsDynamic) {
                return license;
            }
            var resourceNames = eachAssembly.GetManifestResourceNames();
            foreach (var resName in resourceNames) {
                if (resName.EndsWith(".gclicx", StringComparison.OrdinalIgnoreCase)) {
                    try {
                        var stream = eachAssembly.GetManifestResourceStream(resName);
                        license = GetRunTimeLicenseNativeFromStream(product, eachAssembly, entryAssembly, stream);
                    }
                    catch {
                        // Ignore error parsing each *.gclicx                             
                    }
                    if (license != null) {
                        break;
                    }
                }
            }
            return license;
        }

        /// <summary>
        /// Takes the first non-empty line that starts with the product GUID string, compared
        /// case-insensitively. Later lines for the same product are ignored.
        /// </summary>
        private static ProductLicense2<T0> GetRunTimeLicenseNativeFromStream(T0 product, Assembly eachAssembly, Assembly entryAssembly, Stream stream) {
            var lines = new List<string>();
            using (var reader = new StreamReader(stream)) {
                while (!reader.EndOfStream) {
                    lines.Add(reader.ReadLine());
                }
            }
            var productCode = product.Guid.ToString();
            string nativeData = null;
            foreach (var line in lines) {
                if (!string.IsNullOrEmpty(line)) {
                    if (line.StartsWith(productCode, StringComparison.OrdinalIgnoreCase)) {
                        nativeData = line;
                        break;
                    }
                }
            }
            if (!string.IsNullOrEmpty(nativeData)) {
                return ParseNativeLicenseData(eachAssembly, entryAssembly, nativeData);
            }
            return null;
        }

        /// <summary>
        /// Expects five fields: GUID, base-date binary, Base64 UTF-8 target name, payload and
        /// signature. The last two are rejoined as "payload;signature" for ProductLicense2.
        /// </summary>
        private static ProductLicense2<T0> ParseNativeLicenseData(Assembly eachAssembly, Assembly entryAssembly, string nativeData) {
            var kv = nativeData.Split(';');
            if (kv.Length != 5) {
                return null;
            }
            var baseDate = DateTime.FromBinary(long.Parse(kv[1], CultureInfo.InvariantCulture));
            var target = Encoding.UTF8.GetString(Convert.FromBase64String(kv[2]));
            var license = kv[3] + ";" + kv[4];
            if (VerifyTargetName(eachAssembly, entryAssembly, target)) {
                return new ProductLicense2<T0>(license, true, baseDate);
            }
            // Second chance: the target names this assembly itself without an entry prefix, which
            // is accepted only when the assembly shares a public key token with the entry
            // assembly.
            if (entryAssembly != null && VerifyTargetName(eachAssembly, null, target) && HasSamePublicKeyToken(eachAssembly, entryAssembly)) {
                return new ProductLicense2<T0>(license, true, baseDate);
            }
            return null;
        }

        /// <summary>
        /// When entryAssembly is given, the target must begin with "token." or "name." of the entry
        /// assembly, and that prefix is removed. For example, entry assembly App with target
        /// App.Lib.dll leaves Lib.dll. What remains must equal this assembly's public key token or,
        /// through the file-name check, its name without suffix.
        /// </summary>
        private static bool VerifyTargetName(Assembly assembly, Assembly entryAssembly, string targetName) {
            if (entryAssembly != null) {
                var removed = false;
                var publicKeyToken = GetAssemblyPublicKeyToken(entryAssembly);
                if (!string.IsNullOrEmpty(publicKeyToken)) {
                    removed = RemoveTargetPrefix(ref targetName, publicKeyToken);
                }
                if (!removed) {
                    var asmName = entryAssembly.GetName().Name;
                    if (!string.IsNullOrEmpty(asmName)) {
                        removed = RemoveTargetPrefix(ref targetName, asmName);
                    }
                }
                if (!removed) {
                    return false;
                }
            }
            var asmPublicKeyToken = GetAssemblyPublicKeyToken(assembly);
            if (!string.IsNullOrEmpty(asmPublicKeyToken)) {
                if (targetName.Equals(asmPublicKeyToken, StringComparison.OrdinalIgnoreCase)) {
                    return true;
                }
            }
            return VerifyTargetNameByFileName(assembly, targetName);
        }

        private static bool VerifyTargetNameByFileName(Assembly assembly, string targetName) {
            targetName = RemoveFileSuffix(targetName);
            // With no CodeBase, the entry assembly is matched by the file name of the first
            // command-line argument minus .exe or .dll. For example, a first argument path ending
            // in Viewer.exe matches target Viewer.
            if (string.IsNullOrEmpty(assembly.GetName().CodeBase)) {
                if (assembly == Assembly.GetEntryAssembly()) {
                    if (string.Compare(RemoveFileSuffix(new FileInfo(Environment.GetCommandLineArgs()[0]).Name), targetName, StringComparison.OrdinalIgnoreCase) == 0) {
                        return true;
                    }
                }
            }
            foreach (var module in assembly.GetLoadedModules()) {
                // EntryAssembly may define in "<Module>"
                var moduleName = RemoveFileSuffix(module.Name);
                // Module names wrapped in angle brackets are not file names, so the module's
                // ScopeName is compared instead.
                if (moduleName.StartsWith("<") && moduleName.EndsWith(">")) {
                    moduleName = RemoveFileSuffix(module.ScopeName);
                }
                if (string.Compare(moduleName, targetName, StringComparison.OrdinalIgnoreCase) == 0) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gives the token as uppercase hex without dashes, e.g. bytes AB 01 become AB01. The
        /// result is empty for unsigned assemblies, and for any exception, including a null
        /// assembly.
        /// </summary>
        private static string GetAssemblyPublicKeyToken(Assembly assembly) {
            try {
                var token = assembly.GetName().GetPublicKeyToken();
                if (token != null && token.Length > 0) {
                    return BitConverter.ToString(token).Replace("-", string.Empty);
                }
            }
            catch {
                // Ignore the problem when getting the public key token
            }
            return string.Empty;
        }

        /// <summary>
        /// False whenever the first assembly is unsigned, even if the second is unsigned too. An
        /// empty token never counts as a match.
        /// </summary>
        private static bool HasSamePublicKeyToken(Assembly asm1, Assembly asm2) {
            var token1 = GetAssemblyPublicKeyToken(asm1);
            if (!string.IsNullOrEmpty(token1)) {
                var token2 = GetAssemblyPublicKeyToken(asm2);
                if (string.Compare(token1, token2, StringComparison.OrdinalIgnoreCase) == 0) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matches case-insensitively and requires the dot after the prefix, so App does not strip
        /// AppX.Lib. An empty prefix counts as removed without changing the name.
        /// </summary>
        private static bool RemoveTargetPrefix(ref string targetName, string targetPrefix) {
            if (string.IsNullOrEmpty(targetPrefix)) {
                return true;
            }
            var targetPrefix2 = targetPrefix + ".";
            if (targetName.StartsWith(targetPrefix2, StringComparison.OrdinalIgnoreCase)) {
                targetName = targetName.Substring(targetPrefix2.Length);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes only one trailing .exe or .dll, case-insensitively. A name like a.dll.exe keeps
        /// .dll.
        /// </summary>
        private static string RemoveFileSuffix(string name) {
            if (name.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) || name.EndsWith(".dll", StringComparison.OrdinalIgnoreCase)) {
                name = name.Substring(0, name.Length - 4);
            }
            return name;
        }

        /// <summary>
        /// Wraps T0 but reports the product GUID string as its assembly-qualified name, so the
        /// saved-key lookups that receive this type see the GUID instead of the type's name.
        /// </summary>
        private class ProductTypeProxy : TypeDelegator
        {
            public ProductTypeProxy() : base(typeof(T0))
            {
            }

            public override string AssemblyQualifiedName
            {
                get
                {
                    return Activator.CreateInstance<T0>().Guid.ToString();
                }
            }
        }
    }
}
