/*
 * Resolves design-time and runtime licenses for products and adds the matching ones to a new
 * ComponentLicense. The design-time path loads a Product from ProductRegistry once per uppercase
 * product code and caches it in productDict. The runtime path builds a license list once per
 * type-indicator key and caches it in runtimeDict. That list is read first from the
 * System.ComponentModel license context (the entry assembly's key, else the first acceptable
 * library key), then from .sa3licx resources in loaded assemblies, whose targets are checked
 * against the app or the library. Both paths then filter by product GUID, non-Invalid state,
 * feature and the descriptor's Accepts. WriteLicenseContext produces the saved-key string that
 * ReadLicenseContextCore parses.
 */
namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
    #region using

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;

    #endregion

    internal static class LicenseManager
    {
        #region Fields

        /// <summary>
        /// Design-time cache keyed by uppercase product code. A null value is stored when loading
        /// finds nothing, so that code is not loaded again in this process.
        /// </summary>
        private static Dictionary<string, Product> productDict = new Dictionary<string, Product>();
        /// <summary>
        /// Runtime cache keyed by the type indicator, which covers feature, code and version.
        /// Values come from GetRunTimeLicenseCore and are never null.
        /// </summary>
        private static Dictionary<string, List<ProductLicense>> runtimeDict = new Dictionary<string, List<ProductLicense>>();
        /// <summary>
        /// Lowercased entry-assembly names that VerifyDesignTimeEnvironment treats as design-time
        /// hosts.
        /// </summary>
        private static HashSet<string> designTimeAppSet = new HashSet<string>();

        #endregion

        #region Constructors

        /// <summary>
        /// Seeds the host set before any lookup. AddDesignTimeApp lowercases each name, so the
        /// casing here does not matter.
        /// </summary>
        static LicenseManager()
        {
            AddDesignTimeApp("UserControlTestContainer");
            AddDesignTimeApp("WpfSurface");
            AddDesignTimeApp("DesignToolsServer");
            AddDesignTimeApp("testhost"); // For VS project unit test
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds the key used both for the runtime cache and for saved license keys. Example:
        /// feature "pdf", code "ar", version 1.2 gives "GARRITO.AR.PDF, 1.2"; with no feature it gives
        /// "GARRITO.AR, 1.2".
        /// </summary>
        private static string BuildTypeIndicator(string feature, string code, Version version)
        {
            // type indicator: GARRITO.CODE[.FEATURE], version
            if (string.IsNullOrEmpty(feature))
            {
                return $"GARRITO.{code.ToUpperInvariant()}, {version}";
            }
            else
            {
                return $"GARRITO.{code.ToUpperInvariant()}.{feature.ToUpperInvariant()}, {version}";
            }
        }

        #region Design-time licensing

        private static void GetDesignTimeLicenseWithCache(ComponentLicense sa3Lic, string feature, LicensedProduct productDescriptor)
        {
            var code = productDescriptor.Code.ToUpperInvariant();
            // The first lookup is made without the lock; it is repeated under the lock so that two
            // threads that both miss still load and add the code once.
            if (!productDict.TryGetValue(code, out var product))
            {
                lock (productDict)
                {
                    if (!productDict.TryGetValue(code, out product))
                    {
                        // May return null; the null is cached like any other result.
                        product = GetDesignTimeLicenseCore(code);
                        productDict.Add(code, product);
                    }
                }
            }

            // Logging runs on every call, cache hits included. Any exception from it is swallowed
            // so tracing can never change the license result.
            try
            {
                // see ALWEB-3827 ActiveReports Viewer Wpf: Trace of product licenses
                if (LicenseLog.IsEnabled())
                {
                    LicenseLog.WriteDesignTimeLog(feature, productDescriptor, product);
                }
            }
            catch
            {
                // ignore all exceptions within the log feature
            }

            if (product != null)
            {
                // Where is deferred, so this filter runs only as the sequence is enumerated. A
                // license passes only if all four checks hold.
                var licenses = product.Licenses.Where(license =>
                {
                    if (license.ProductId == productDescriptor.Guid)
                    {
                        if (license.State != ActivationApi.ActivationState.Invalid)
                        {
                            // An empty feature accepts a license with any features; otherwise the
                            // license must list the feature.
                            if (string.IsNullOrEmpty(feature) || license.Features.Contains(feature))
                            {
                                if (productDescriptor.Accepts(license))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    return false;
                });
                sa3Lic.AddComponentLicenses(licenses, productDescriptor);
            }
        }

        private static Product GetDesignTimeLicenseCore(string code)
        {
            // The build-only removal happens before the product is cached, so the cached copy
            // reflects whether the license compiler was running at first load.
            var product = ProductRegistry.LoadProduct(code);
            if (product != null)
            {
                // Remove build-only licenses unless the license compiler is running
                if (!IsLicenseCompiling())
                {
                    // Comparison ignores case, so any casing of "build-only" is removed as well.
                    product.Licenses.RemoveAll(lic => string.Compare(lic.LocalUsage, "build-only", StringComparison.OrdinalIgnoreCase) == 0);
                }
            }
            return product;
        }

        private static bool IsLicenseCompiling()
        {
            // True only when the entry assembly's full name starts with "lc", ignoring case, and
            // ends with the fixed public key token below. A null entry assembly gives false.
            var asm = Assembly.GetEntryAssembly();
            if (asm != null)
            {
                var name = asm.FullName;
                // lc.exe - license compiler
                if (name != null && name.StartsWith("lc", StringComparison.OrdinalIgnoreCase)
                    && name.EndsWith("PublicKeyToken=b03f5f7f11d50a3a", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        internal static ComponentLicense GetDesignTimeLicense(string feature, LicensedProduct productDescriptor)
        {
            // create a new component license
            var sa3Lic = new ComponentLicense(false, feature, productDescriptor);

            // update the component license with license information
            GetDesignTimeLicenseWithCache(sa3Lic, feature, productDescriptor);

            return sa3Lic;
        }

        internal static ComponentLicense GetDesignTimeLicense(string feature, params LicensedProduct[] productDescriptors)
        {
            // create a new component license
            var sa3Lic = new ComponentLicense(false, feature, productDescriptors.First());

            // update the component license with license information
            foreach (var productDescriptor in productDescriptors)
            {
                GetDesignTimeLicenseWithCache(sa3Lic, feature, productDescriptor);
            }

            return sa3Lic;
        }

        #endregion

        #region Runtime licensing

        private static void GetRunTimeLicenseWithCache(ComponentLicense sa3Lic, string feature, LicensedProduct productDescriptor)
        {
            // Unlike the design-time cache, the key includes feature and version, e.g. a different
            // feature for the same code gets its own list.
            var productType = new RuntimeProductType(feature, productDescriptor.Code, productDescriptor.Version);
            string key = productType.AssemblyQualifiedName;
            if (!runtimeDict.TryGetValue(key, out var product))
            {
                // Query product from cache
                lock (runtimeDict)
                {
                    if (!runtimeDict.TryGetValue(key, out product))
                    {
                        // Only the ComponentLicense whose call misses the cache gets trace entries
                        // from the lookup; later callers with the same key reuse the list without
                        // new traces.
                        product = GetRunTimeLicenseCore(productType, sa3Lic.RuntimeTrace);
                        runtimeDict.Add(key, product);
                    }
                }
            }
            if (product != null)
            {
                // Same four-step filter as the design-time path, applied to the cached runtime
                // list.
                var licenses = product.Where(license =>
                {
                    if (license.ProductId == productDescriptor.Guid)
                    {
                        if (license.State != ActivationApi.ActivationState.Invalid)
                        {
                            if (string.IsNullOrEmpty(feature) || license.Features.Contains(feature))
                            {
                                if (productDescriptor.Accepts(license))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    return false;
                });
                sa3Lic.AddComponentLicenses(licenses, productDescriptor);
            }
        }

        internal static ComponentLicense GetRunTimeLicense(string feature, LicensedProduct productDescriptor)
        {
            // create a new component license
            var sa3Lic = new ComponentLicense(true, feature, productDescriptor);

            // update the component license with license information
            GetRunTimeLicenseWithCache(sa3Lic, feature, productDescriptor);

            return sa3Lic;
        }

        internal static ComponentLicense GetRunTimeLicense(string feature, params LicensedProduct[] productDescriptors)
        {
            // create a new component license
            var sa3Lic = new ComponentLicense(true, feature, productDescriptors.First());

            // update the component license with license information
            foreach (var productDescriptor in productDescriptors)
            {
                GetRunTimeLicenseWithCache(sa3Lic, feature, productDescriptor);
            }

            return sa3Lic;
        }

        /// <summary>
        /// Find proper runtime licenses for the product type
        /// </summary>
        private static List<ProductLicense> GetRunTimeLicenseCore(RuntimeProductType productType, LicenseTrace trace)
        {
            var licenses = new List<ProductLicense>();
            // try to fetch licenses from the license context
            try
            {
                var context = System.ComponentModel.LicenseManager.CurrentContext;
                // The current context is cleared and then read again, so the read uses whatever
                // context the getter supplies when none is set; the saved context is put back
                // afterward. Any exception here, including one from ReadLicenseContext, is
                // swallowed and leaves the list as it was.
                System.ComponentModel.LicenseManager.CurrentContext = null;
                ReadLicenseContext(licenses, System.ComponentModel.LicenseManager.CurrentContext, productType, trace);
                System.ComponentModel.LicenseManager.CurrentContext = context;
            }
            catch
            {
                // Ignore exception, if we cannot fetch licenses
            }

            // Fill native licenses
            GetRunTimeLicenseNative(licenses, productType, trace);

            // Sorting happens once, after both sources are merged, so cached lists are kept in
            // ProductLicense.Compare order.
            licenses.Sort(ProductLicense.Compare);

            try
            {
                // see ALWEB-3827 ActiveReports Viewer Wpf: Trace of product licenses
                if (LicenseLog.IsEnabled())
                {
                    // The trace is written once per cache miss, not on each license request.
                    LicenseLog.WriteRunTimeLog(productType.Code, productType.Feature, licenses);
                }
            }
            catch
            {
                // ignore all exceptions within the log feature
            }

            return licenses;
        }

        internal static void WriteLicenseContext(System.ComponentModel.LicenseContext context, string feature, LicensedProduct product, FileLicense license)
        {
            // Nothing is saved when there is no license or it carries no native data.
            if (license == null || license.NativeData == null)
            {
                return;
            }

            var usage = ProductRegistry.CreateInstanceData();

            // Saved key layout, in the order ReadLicenseContextCore reads it: Unix milliseconds,
            // instance GUID as 32 hex digits without hyphens, Base64 instance name, Base64 license
            // data.
            var values = new List<string>
            {
                DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString(CultureInfo.InvariantCulture),
                usage.InstanceID.ToString("N"),
                LicenseCrypto.ToBase64(usage.InstanceName),
                LicenseCrypto.ToBase64(license.NativeData)
            };
            var runtimeLicense = string.Join(";", values);
            // The key type is a RuntimeProductType, so the key is stored under the same type
            // indicator that ReadLicenseContext looks up.
            context.SetSavedLicenseKey(new RuntimeProductType(feature, product.Code, product.Version), runtimeLicense);
        }

        private static void ReadLicenseContext(List<ProductLicense> licenses, System.ComponentModel.LicenseContext context, RuntimeProductType productType, LicenseTrace trace)
        {
            var app = Assembly.GetEntryAssembly();

            // Try to fetch the license key saved for the entry assembly
            var data = context.GetSavedLicenseKey(productType, null);
            if (!string.IsNullOrEmpty(data))
            {
                var license = ReadLicenseContextCore(data, productType);
                if (license != null)
                {
                    licenses.Add(license);
                    trace.AppLicxFound(app, license.DisplayName);
                    return;
                }
                else
                {
                    // Warning: Invalid App.licx
                    trace.AppLicxInvalid(app);
                }
            }
            else if (app != null)
            {
                // No App.licx
                trace.AppLicxNotFound(app);
            }

            // Scan license keys from all assemblies
            if (app == null)
            {
                return;
            }
            foreach (var lib in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (lib.IsDynamic)
                {
                    continue;
                }

                // Each non-dynamic loaded assembly is asked for its own saved key in turn.
                data = context.GetSavedLicenseKey(productType, lib);
                if (!string.IsNullOrEmpty(data))
                {
                    var license = ReadLicenseContextCore(data, productType);
                    if (license == null)
                    {
                        trace.LibLicxInvalid(lib);
                        continue;
                    }

                    // A library key is accepted if it allows plug-ins or the library shares the
                    // app's public key token. The first accepted key ends the scan; a rejected one
                    // is traced and the scan continues.
                    if (license.AllowPlugIn || HasSamePublicKeyToken(lib, app))
                    {
                        licenses.Add(license);
                        trace.LibLicxFound(lib, license.DisplayName);
                        break;
                    }

                    // Warning: Invalid sa3licx target
                    trace.LibLicxPluginRequired(lib, license.DisplayName);
                }
            }
        }

        private static BuildLicense ReadLicenseContextCore(string data, RuntimeProductType productType)
        {
            // Exactly four fields are required, e.g. "t;id;name;data" splits into 4 and passes,
            // while any extra ';' gives 5 and returns null.
            var values = data.Split(';');
            if (values.Length != 4)
            {
                return null;
            }

            try
            {
                // Any parse or decode failure in these steps lands in the catch and returns null,
                // just like an Unpack result of null.
                var time = DateTimeOffset.FromUnixTimeMilliseconds(long.Parse(values[0], CultureInfo.InvariantCulture));
                var id = Guid.Parse(values[1]);
                var name = LicenseCrypto.TextFromBase64(values[2]);
                var licData = LicenseCrypto.TextFromBase64(values[3]);
                // Unlike the .sa3licx path, the product code is passed to the unpacker here.
                var lic = LicenseUnpacker.Unpack(licData, id, name, productType.Code);
                if (lic == null)
                {
                    return null;
                }

                var license = new BuildLicense(lic, licData, time, name);
                return license;
            }
            catch
            {
                return null;
            }
        }

        private static bool HasSamePublicKeyToken(Assembly asm1, Assembly asm2)
        {
            // An unsigned first assembly has an empty token, so the result is false even when the
            // second one is also unsigned.
            string pt1 = GetAssemblyPublicKeyToken(asm1);
            if (!string.IsNullOrEmpty(pt1))
            {
                string pt2 = GetAssemblyPublicKeyToken(asm2);
                if (string.Compare(pt1, pt2, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        private static string GetAssemblyPublicKeyToken(Assembly asm)
        {
            try
            {
                // The token bytes become uppercase hex without separators, e.g. {0x0A, 0xFF} gives
                // "0AFF". An unsigned assembly or any exception gives an empty string.
                var bs = asm.GetName().GetPublicKeyToken();
                if (bs != null && bs.Length > 0)
                {
                    return BitConverter.ToString(bs).Replace("-", string.Empty);
                }
            }
            catch
            {
            }

            return string.Empty;
        }

        private static void GetRunTimeLicenseNative(List<ProductLicense> licenses, RuntimeProductType product, LicenseTrace trace)
        {
            // The entry assembly is scanned first, then every other loaded assembly. Order does
            // not affect the result because the caller sorts afterward.
            var app = Assembly.GetEntryAssembly();
            if (app != null)
            {
                GetRunTimeLicenseNativeCore(licenses, product, app, app, trace);
            }

            foreach (var lib in AppDomain.CurrentDomain.GetAssemblies())
            {
                // Skips the entry assembly so it is not scanned twice. When the entry assembly is
                // null, every loaded assembly is scanned and null is passed as the app.
                if (lib == app)
                {
                    continue;
                }

                GetRunTimeLicenseNativeCore(licenses, product, lib, app, trace);
            }
        }

        private static void GetRunTimeLicenseNativeCore(List<ProductLicense> licenses, RuntimeProductType product, Assembly lib, Assembly app, LicenseTrace trace)
        {
            if (lib.IsDynamic)
            {
                return;
            }
            var resNames = lib.GetManifestResourceNames();
            bool hasSa3Licx = false;
            // Every resource whose name ends with .sa3licx, in any case, is read line by line.
            // Each non-null license a line yields is appended.
            foreach (var resName in resNames)
            {
                if (resName.EndsWith(".sa3licx", StringComparison.OrdinalIgnoreCase))
                {
                    hasSa3Licx = true;
                    try
                    {
                        var stream = lib.GetManifestResourceStream(resName);
                        if (stream == null)
                        {
                            continue;
                        }

                        using (var s = new StreamReader(stream))
                        {
                            while (!s.EndOfStream)
                            {
                                var line = s.ReadLine();
                                var license = GetRunTimeLicenseNativeFromStream(product, lib, app, resName, line, trace);
                                if (license != null)
                                {
                                    licenses.Add(license);
                                }
                            }
                        }
                    }
                    catch
                    {
                        // Ignore exception, if one library throws exception, proceed to the next one
                    }
                }
            }

            // A missing .sa3licx is traced only for the application itself, not for libraries.
            if (!hasSa3Licx && lib == app)
            {
                // Log warning: no sa3licx found
                trace.Sa3licxNotFound(lib, "*.sa3licx");
            }
        }

        private static ProductLicense GetRunTimeLicenseNativeFromStream(RuntimeProductType product, Assembly lib, Assembly app, string path, string line, LicenseTrace trace)
        {
            // empty line
            if (string.IsNullOrEmpty(line))
            {
                return null;
            }

            // not target product
            if (!line.StartsWith(product.Code, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            var _license = ParseNativeLicenseData(line, out var targetName);
            // invaild data format
            if (_license == null)
            {
                trace.Sa3licxInvalid(lib, path);
                return null;
            }

            // The suffix is dropped from the target name so it can be compared with assembly and
            // module names, e.g. "App.exe" becomes "App".
            targetName = RemoveFileSuffix(targetName);

            // An app-embedded license must name the app itself; it cannot license anything else.
            if (lib == app)
            {
                // if the license is provided by the app, then the target name must refer to the app
                if (VerifyTargetAppName(lib, targetName))
                {
                    trace.Sa3licxFound(lib, path, _license.DisplayName, targetName);
                    return _license;
                }

                // targetName does not refer to self
                trace.Sa3licxInvalidTarget(lib, path, _license.DisplayName, targetName, app); // ...license is provided by the application.
                return null;
            }

            // not self-license, recheck by:
            // 1. if target name is the PublicKeyToken, it must refer to the lib or the app
            if (VerifyTargetAppLibName(lib, app, targetName))
            {
                // license - PublicKeyToken
                trace.Sa3licxFound(lib, path, _license.DisplayName, targetName);
                return _license;
            }

            // 2. if some referenced assembly is declared a "plugin", other project can license it
            if (_license.AllowPlugIn && VerifyTargetLibName(lib, targetName))
            {
                // license - plugIn = true, same project
                trace.Sa3licxFound(lib, path, _license.DisplayName, targetName);
                return _license;
            }

            // Warning: target license is invalid
            trace.Sa3licxInvalidTarget(lib, path, _license.DisplayName, targetName, app);
            return null;
        }

        /// <summary>
        /// Parse the native license data provided by a developer
        /// </summary>
        /// <param name="licenseLine">license data format:
        /// Product code;target name;Id;name;Unix seconds;data</param>
        /// <param name="targetName">the license target</param>
        /// <returns>a license instance, or null for invalid license provided</returns>
        private static BuildLicense ParseNativeLicenseData(string licenseLine, out string targetName)
        {
            // targetName starts empty, so early failures leave it empty. It is set before the
            // later fields are parsed, so it can hold a value even when null is returned.
            targetName = string.Empty;
            var values = licenseLine.Split(';');
            // At least six fields are needed; any beyond six are ignored. The first field, the
            // product code, is not read here because the caller already matched it.
            if (values.Length < 6)
            {
                return null;
            }

            try
            {
                targetName = LicenseCrypto.TextFromBase64(values[1]);
                var id = Guid.Parse(values[2]);
                var name = LicenseCrypto.TextFromBase64(values[3]);
                // Here the time is in Unix seconds, while the saved context key uses milliseconds.
                var time = DateTimeOffset.FromUnixTimeSeconds(long.Parse(values[4], CultureInfo.InvariantCulture));
                var licData = LicenseCrypto.TextFromBase64(values[5]);
                var lic = LicenseUnpacker.Unpack(licData, id, name, null);
                if (lic == null)
                {
                    return null;
                }

                return new BuildLicense(lic, licData, time, name);
            }
            catch
            {
                return null;
            }
        }

        #endregion

        #region Tools

        /// <summary>
        /// Verify that the native sa3licx target refers to the lib or app
        /// </summary>
        private static bool VerifyTargetAppLibName(Assembly lib, Assembly app, string targetName)
        {
            try
            {
                // Without an app, the target only has to name the library.
                if (app == null)
                {
                    return VerifyTargetLibName(lib, targetName);
                }

                // 1. Scenario: the target names the lib, and the lib shares the public key token of the app
                if (VerifyTargetLibName(lib, targetName) && HasSamePublicKeyToken(lib, app))
                {
                    return true;
                }

                bool refer2app = false; // 2. Scenario: the target is prefixed with the app, and refers to the lib within it

                // check public key token
                string pt = GetAssemblyPublicKeyToken(app);
                if (!string.IsNullOrEmpty(pt))
                {
                    refer2app = RemoveTargetPrefix(ref targetName, pt);
                }

                if (!refer2app)
                {
                    // ignore upper and lower case
                    string appName = app.GetName().Name;
                    if (!string.IsNullOrEmpty(appName))
                    {
                        refer2app = RemoveTargetPrefix(ref targetName, appName);
                    }
                }

                // A target with neither prefix fails here, so a bare library name is accepted only
                // under scenario 1.
                if (!refer2app)
                {
                    return false;
                }

                // check assembly name
                return VerifyTargetLibName(lib, targetName);
            }
            catch
            {
                // Ignore all exceptions, if something getting wrong in deciding whether refer to the app
            }

            return false;
        }

        /// <summary>
        /// Verify the application assembly name or executable name
        /// </summary>
        private static bool VerifyTargetAppName(Assembly app, string targetName)
        {
            try
            {
                // The executable-name check is used only when the assembly has an empty Location
                // and is the entry assembly.
                if (string.IsNullOrEmpty(app.Location))
                {
                    // check if the current executable name matches the targetName
                    if (app == Assembly.GetEntryAssembly())
                    {
                        // Takes the file name of the first command-line argument and drops its
                        // suffix, e.g. a path ending in "Viewer.exe" gives "Viewer", which is
                        // compared with the target ignoring case.
                        var exeName = RemoveFileSuffix(new FileInfo(Environment.GetCommandLineArgs()[0]).Name);
                        if (string.Compare(exeName, targetName, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            return true;
                        }
                    }
                }

                // check app assembly name
                return VerifyTargetLibName(app, targetName);
            }
            catch
            {
                // ignore all exceptions
            }
            return false;
        }

        private static bool VerifyTargetLibName(Assembly lib, string targetName)
        {
            // check public key token
            var pt = GetAssemblyPublicKeyToken(lib);
            // A target equal to the assembly's hex public key token matches, ignoring case. An
            // unsigned assembly's empty token never matches.
            if (!string.IsNullOrEmpty(pt) && targetName.Equals(pt, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            // check modules
            foreach (var m in lib.GetLoadedModules())
            {
                // remove .exe and .dll
                string moduleName = RemoveFileSuffix(m.Name);

                // modules without a file have a placeholder name, use the scope name instead
                if (moduleName.StartsWith("<") && moduleName.EndsWith(">"))
                {
                    moduleName = RemoveFileSuffix(m.ScopeName);
                }

                // ignore upper and lower case
                if (string.Compare(moduleName, targetName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        private static bool RemoveTargetPrefix(ref string targetName, string prefix)
        {
            // An empty prefix counts as a match and leaves the name unchanged; the callers here
            // check for empty before calling.
            if (string.IsNullOrEmpty(prefix))
            {
                return true;
            }
            var targetPrefix = prefix + ".";
            // The prefix must be followed by a dot, e.g. prefix "App" turns "app.Lib" into "Lib"
            // and returns true, but "App" alone returns false.
            if (targetName.StartsWith(targetPrefix, StringComparison.OrdinalIgnoreCase))
            {
                targetName = targetName.Substring(targetPrefix.Length);
                return true;
            }

            return false;
        }

        private static string RemoveFileSuffix(string filename)
        {
            // remove .exe and .dll
            if (filename.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) || filename.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
            {
                filename = filename.Substring(0, filename.Length - 4);
            }
            return filename;
        }

        #endregion

        #region Design-time Environment

        internal static void AddDesignTimeApp(string app)
        {
            // ToLower is also used when looking names up, so both sides are lowercased the same
            // way. A duplicate name is ignored by the set.
            app = app.ToLower();
            designTimeAppSet.Add(app);
        }

        internal static bool VerifyDesignTimeEnvironment()
        {
            // Rule 1, environment variable directly identifies the mode
            if (string.Compare(Environment.GetEnvironmentVariable("SA3LicenseMode"), "Design", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }

            // Rule 2, indirect identification of the product name
            var app = Assembly.GetEntryAssembly()?.GetName().Name;
            if (!string.IsNullOrEmpty(app) && designTimeAppSet.Contains(app.ToLower()))
            {
                return true;
            }

            return false;
        }

        internal static void RunActivateTool()
        {
            // Four locations are tried in order: the global root's WinUI folder, the global root,
            // the local root's WinUI folder, then the local root. The first one that exists is
            // used.
            var file = Path.Combine(LicenseStorage.RootPathGlobal, LicenseStorage.WinUIFolder, LicenseStorage.GARRITO_TOOL_UI);
            if (!File.Exists(file))
            {
                file = Path.Combine(LicenseStorage.RootPathGlobal, LicenseStorage.GARRITO_TOOL_UI);
            }
            if (!File.Exists(file))
            {
                file = Path.Combine(LicenseStorage.RootPathLocal, LicenseStorage.WinUIFolder, LicenseStorage.GARRITO_TOOL_UI);
            }
            if (!File.Exists(file))
            {
                file = Path.Combine(LicenseStorage.RootPathLocal, LicenseStorage.GARRITO_TOOL_UI);
            }

            // When no candidate exists, nothing is started and the caller gets no signal.
            if (File.Exists(file))
            {
                var psi = new ProcessStartInfo()
                {
                    FileName = file,
                    UseShellExecute = true
                };

                try
                {
                    // Launched through the shell; any failure to start is swallowed.
                    Process.Start(psi);
                }
                catch
                {
                    // ignore all exceptions
                }
            }
        }

        #endregion

        #endregion

        #region Nested Types

        /// <summary>
        /// Specify a type for license context keys
        /// </summary>
        /// <remarks>
        /// The license context identifies the product by the customized AssemblyQualifiedName.
        /// </remarks>
        private class RuntimeProductType : TypeDelegator
        {
            /// <summary>
            /// Feature, code and version are the only data this type carries. They feed the key and
            /// are exposed for logging and unpacking.
            /// </summary>
            private string _feature;
            private string _code;
            private Version _version;

            public RuntimeProductType(string feature, string code, Version version)
            {
                _feature = feature;
                _code = code;
                _version = version;
            }

            public string Feature => _feature;

            public string Code => _code;

            public Version Version => _version;

            /// <summary>
            /// This is the only member overridden, and it is the value the license context uses as
            /// the key. It is the same string runtimeDict uses as its key, so the cache and saved
            /// keys agree.
            /// </summary>
            public override string AssemblyQualifiedName => BuildTypeIndicator(_feature, _code, _version);

        }
        #endregion
    }
}
