/*
 * Resolves design-time and run-time licenses for a product descriptor and an optional feature,
 * filling an SA3License with the component licenses that match. Design-time lookups load a Product
 * through ProductManager once per upper-cased code. Run-time lookups gather licenses once per
 * type-indicator key, from LicenseContext saved keys and from embedded .sa3licx resources in
 * loaded assemblies, then sort them. Both caches are static dictionaries filled under a lock with
 * a double-checked lookup, and every call then filters the cached result by GUID, state, feature
 * and the descriptor's Accepts check. Helpers also save license keys into a LicenseContext, detect
 * a design-time host and start an activation tool.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Globalization;
using System.Runtime.InteropServices;

namespace GARRITO
{
    // This class, SA3LicenseManager, is the custom license manager for GARRITO licensing mechanisms.
    // It's implemented as a set of static methods. We don't need an instance here.
    //
    // We need to handle two kinds of licers: design time and RT/SA (run time and standalone)
    // The license manager populates SA3License object with the license data.
    //
    // A design time license is loaded from disk files.
    //
    // A RT/SA license has two sources. The major source is the LicenseContext storage.
    // It's data that is deployed with an independent license agent (such as a WinForms RT installer).
    // The license can also be embedded and loaded from an embedded resource.

    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "GARRITO Core File.")]
    [SuppressMessage("Microsoft.Maintainability", "CA1505:AvoidUnmaintainableCode", Justification = "GARRITO Core File.")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.SpacingRules", "SA1024:CommentsMustContainText", Justification = "GARRITO Core File.")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.ReadabilityRules", "SA1139:UseLiteralSuffixNotationInsteadOfCasting", Justification = "GARRITO Core File.")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.SpacingRules", "SA1025:CodeMustNotContainMultipleWhitespaceInARow", Justification = "GARRITO Core File.")]
    internal static class SA3LicenseManager
    {
        /// <summary>
        /// Design-time cache keyed by upper-cased product code. A null returned by LoadProduct is
        /// stored as well, so a missing product is not loaded again.
        /// </summary>
        private static Dictionary<string, Product> productDict;
        /// <summary>
        /// Run-time cache keyed by the BuildTypeIndicator string, so each code, feature and version
        /// combination is scanned once. The stored list holds every license found, before any
        /// per-descriptor filtering.
        /// </summary>
        private static Dictionary<string, List<SA3ComponentLicense>> runtimeDict;
        /// <summary>
        /// Lower-cased entry-assembly names that VerifyDesignTimeEnvironment treats as design-time
        /// hosts.
        /// </summary>
        private static HashSet<string> designTimeAppSet;
        /// <summary>
        /// Type passed to LicenseContext.GetSavedLicenseKey and SetSavedLicenseKey in place of a
        /// component type. It carries feature, code and version, and its AssemblyQualifiedName
        /// override yields the product indicator, so contexts that key on that name store and find
        /// entries per product.
        /// </summary>
        private class ProductType : TypeDelegator
        {
            private string _feature;
            private string _code;
            private Version _version;

            public ProductType(string feature, string code, Version version)
            {
                this._feature = feature;
                this._code = code;
                this._version = version;
            }

            public string Feature
            {
                get { return this._feature; }
            }

            public string Code
            {
                get { return this._code; }
            }

            public Version Version
            {
                get { return this._version; }
            }

            /// <summary>
            /// Gives the same string that runtimeDict uses as its key. Example: code "ab", feature
            /// "x" and version 1.0 give "GARRITO.AB.X, 1.0".
            /// </summary>
            public override string AssemblyQualifiedName
            {
                get
                {
                    return BuildTypeIndicator(this._feature, this._code, this._version);
                }
            }
        }

        /// <summary>
        /// Creates the caches before any lookup can run and seeds the host names that count as
        /// design time; AddDesignTimeApp lower-cases each one.
        /// </summary>
        static SA3LicenseManager()
        {
            productDict = new Dictionary<string, Product>();
            runtimeDict = new Dictionary<string, List<SA3ComponentLicense>>();
            designTimeAppSet = new HashSet<string>();
            AddDesignTimeApp("UserControlTestContainer");
            AddDesignTimeApp("WpfSurface");
            AddDesignTimeApp("DesignToolsServer");
            AddDesignTimeApp("testhost");
        }

        /// <summary>
        /// Code and feature are upper-cased and version is formatted with its ToString. Example:
        /// code "ab", no feature and version 2.1 give "GARRITO.AB, 2.1", and feature "pro" gives
        /// "GARRITO.AB.PRO, 2.1". An empty or null feature drops that segment, and a null code
        /// throws.
        /// </summary>
        private static string BuildTypeIndicator(string feature, string code, Version version)
        {
            if (string.IsNullOrEmpty(feature))
            {
                return string.Format(CultureInfo.InvariantCulture, "GARRITO.{0}, {1}",
                    code.ToUpperInvariant(), version);
            }
            else
            {
                return string.Format(CultureInfo.InvariantCulture, "GARRITO.{0}.{1}, {2}",
                    code.ToUpperInvariant(), feature.ToUpperInvariant(), version);
            }
        }

        /// <summary>
        /// Gets the cached Product for the descriptor's code, loading it on first use, optionally
        /// logs it, then adds the licenses that fit this descriptor to sa3Lic.
        /// </summary>
        private static void GetDesignTimeLicenseWithCache(SA3License sa3Lic, string feature, ProductDescriptor productDescriptor)
        {
            // Upper-casing makes the cache key case-insensitive, so "ab" and "AB" share one entry.
            var code = productDescriptor.Code.ToUpperInvariant();
            Product product;
            // The unlocked check keeps repeat lookups off the lock. The second check under the
            // lock stops a second thread from loading again and then failing on a duplicate key in
            // Add.
            if (!productDict.TryGetValue(code, out product))
            {
                lock (productDict)
                {
                    if (!productDict.TryGetValue(code, out product))
                    {
                        product = GetDesignTimeLicenseCore(code);
                        productDict.Add(code, product);
                    }
                }
            }

            // Any logging exception is swallowed, so the log folder cannot change the license
            // result.
            try
            {
                if (SA3Log.IsEnabled())
                {
                    SA3Log.WriteDesignTimeLog(feature, productDescriptor, product);
                }
            }
            catch
            {
            }

            if (product != null)
            {
                // Keeps licenses with this descriptor's GUID that are not Invalid, that the
                // descriptor accepts, and that list the feature when one is given. An empty or
                // null feature skips the feature test.
                var comLicenses = product.Licenses.Where(
                    license =>
                        license.ProductId == productDescriptor.Guid &&
                        license.State != ActivationState.Invalid &&
                        (String.IsNullOrEmpty(feature) || license.Features.Contains(feature)) &&
                        productDescriptor.Accepts(license));
                sa3Lic.AddComponentLicenses(comLicenses, productDescriptor);
            }
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502: Avoid methods with high complexity", Justification = "GARRITO Core File.")]
        private static Product GetDesignTimeLicenseCore(string code)
        {
            var product = ProductManager.LoadProduct(code);

            // For License Compiling Tool (lc.exe), exclude build-only license
            if (product != null && !IsLicenseCompiling())
            {
                product.Licenses.RemoveAll(lic =>
                    string.Compare(lic.LocalUsage, "build-only", StringComparison.OrdinalIgnoreCase) == 0);
            }

            return product;
        }

        /// <summary>
        /// Returns true when the entry assembly's full name starts with "lc" and ends with a fixed
        /// public key token. With no entry assembly the result is false.
        /// </summary>
        private static bool IsLicenseCompiling()
        {
            var asm = Assembly.GetEntryAssembly();
            if (asm != null)
            {
                var name = asm.FullName;
                if (name != null)
                {
                    if (name.StartsWith("lc", StringComparison.OrdinalIgnoreCase) &&
                        name.EndsWith("PublicKeyToken=b03f5f7f11d50a3a", StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a new design-time SA3License (first argument false) on each call; only the
        /// Product behind it is cached.
        /// </summary>
        internal static SA3License GetDesignTimeLicense(string feature, ProductDescriptor productDescriptor)
        {
            var sa3lic = new SA3License(false, feature, productDescriptor);
            GetDesignTimeLicenseWithCache(sa3lic, feature, productDescriptor);
            return sa3lic;
        }

        // Most products (or packages) have a license file to store their licensing information.
        // That makes it possible to define versionless condition in "ProductDescriptor" to get license.
        // But for ActiveReports, it is a product without license file, meaning versionless condition can
        // not be defined in "ProductDescriptor", like mentioned above. Specific to ActiveReports, we can
        // target ActiveReports runtime assemblies to get runtime licenses from. But some of the ActiveReports
        // runtime assemblies are used to get design time licenses, and they all require specified culture
        // info. Misc plugins for these assemblies need culture info too. Thus multiple product descriptors
        // are needed here to describe those multi-versioned licensing scenarios, and new method being used
        // here to handle the multiple product descriptors at once, to combine versions from multiple
        // product descriptors into one SA3License object, in order to support plugin development scenarios.
        internal static SA3License GetDesignTimeLicense(string feature, params ProductDescriptor[] productDescriptors)
        {
            // The first descriptor seeds the SA3License, and First throws on an empty array. Each
            // descriptor then adds its own matches to the same object, so licenses from several
            // versions are combined.
            var sa3lic = new SA3License(false, feature, productDescriptors.First());
            foreach (var productDescriptor in productDescriptors)
            {
                GetDesignTimeLicenseWithCache(sa3lic, feature, productDescriptor);
            }
            return sa3lic;
        }

        /// <summary>
        /// The run-time cache key is the type indicator, so unlike the design-time cache it
        /// separates entries by feature and version as well as by code.
        /// </summary>
        private static void GetRunTimeLicenseWithCache(SA3License sa3Lic, string feature, ProductDescriptor productDescriptor)
        {
            var productType = new ProductType(feature, productDescriptor.Code, productDescriptor.Version);
            var key = productType.AssemblyQualifiedName;
            List<SA3ComponentLicense> licenses;
            if (!runtimeDict.TryGetValue(key, out licenses))
            {
                lock (runtimeDict)
                {
                    if (!runtimeDict.TryGetValue(key, out licenses))
                    {
                        // Only the SA3License whose call fills the cache has its RuntimeTrace
                        // filled. Later calls with the same key reuse the list and record nothing
                        // in their own trace.
                        licenses = GetRunTimeLicenseCore(productType, sa3Lic.RuntimeTrace);
                        runtimeDict.Add(key, licenses);
                    }
                }
            }

            if (licenses != null)
            {
                // Same filter as the design-time path, applied to the cached list on every call.
                var comLicenses = licenses.Where(
                    lic =>
                        lic.ProductId == productDescriptor.Guid &&
                        lic.State != ActivationState.Invalid &&
                        (String.IsNullOrEmpty(feature) || lic.Features.Contains(feature)) &&
                        productDescriptor.Accepts(lic));
                sa3Lic.AddComponentLicenses(comLicenses, productDescriptor);
            }
        }

        /// <summary>
        /// Builds a run-time SA3License (first argument true) per call.
        /// </summary>
        internal static SA3License GetRunTimeLicense(string feature, ProductDescriptor productDescriptor)
        {
            var sa3Lic = new SA3License(true, feature, productDescriptor);
            GetRunTimeLicenseWithCache(sa3Lic, feature, productDescriptor);
            return sa3Lic;
        }

        // Same as GetDesignTimeLicense, multiple product descriptors are needed here to support
        // some multi-versioned licensing scenarios.
        internal static SA3License GetRunTimeLicense(string feature, params ProductDescriptor[] productDescriptors)
        {
            // First throws on an empty array. The remaining descriptors merge their matches into
            // the license seeded from the first one.
            var sa3lic = new SA3License(true, feature, productDescriptors.First());
            foreach (var productDescriptor in productDescriptors)
            {
                GetRunTimeLicenseWithCache(sa3lic, feature, productDescriptor);
            }
            return sa3lic;
        }

        /// <summary>
        /// Adds at most one license from the LicenseContext, then every valid embedded .sa3licx
        /// line, sorts them with SA3ComponentLicense.Compare and optionally logs them. The list is
        /// returned even when empty, so an empty result is cached and the scan is not repeated.
        /// </summary>
        private static List<SA3ComponentLicense> GetRunTimeLicenseCore(ProductType productType, SA3RuntimeTrace trace)
        {
            var licenses = new List<SA3ComponentLicense>();

            try
            {
                // Setting CurrentContext to null makes LicenseManager's getter supply its default
                // context for the read, and the previous context is put back afterwards. If the
                // read throws, the exception is swallowed before the restore line runs.
                var old = LicenseManager.CurrentContext;
                LicenseManager.CurrentContext = null;
                ReadLicenseContext(licenses, LicenseManager.CurrentContext, productType, trace);
                LicenseManager.CurrentContext = old;
            }
            catch
            {
            }

            // Embedded resources are scanned even when the context already gave a license, so both
            // sources can contribute to the list.
            GetRunTimeLicenseNative(licenses, productType, trace);
            licenses.Sort(SA3ComponentLicense.Compare);

            try
            {
                if (SA3Log.IsEnabled())
                {
                    SA3Log.WriteRunTimeLog(productType.Code, productType.Feature, licenses);
                }
            }
            catch
            {
            }

            return licenses;
        }

        /// <summary>
        /// Saves a license under the ProductType key as four fields joined by ';': the current UTC
        /// time in Unix milliseconds, the instance ID in 32-hex-digit "N" form, the base64 instance
        /// name and the base64 native data. ReadLicenseContextCore parses exactly this layout. A
        /// null license or null NativeData saves nothing.
        /// </summary>
        internal static void WriteLicenseContext(LicenseContext context, string feature, ProductDescriptor product, SA3DesignTimeLicense license)
        {
            if (license == null || license.NativeData == null)
            {
                return;
            }

            var instance = ProductManager.CreateInstanceData();
            var temp = new List<string>()
            {
                DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString(CultureInfo.InvariantCulture),
                instance.InstanceID.ToString("N"),
                Crypto.ToBase64(instance.InstanceName),
                Crypto.ToBase64(license.NativeData),
            };
            var data = string.Join(";", temp);
            // A new ProductType produces the type-indicator key for this feature, code and
            // version, which is the key ReadLicenseContext later asks for.
            context.SetSavedLicenseKey(new ProductType(feature, product.Code, product.Version), data);
        }

        /// <summary>
        /// First asks the context for a key with no resource assembly, and a valid license found
        /// there is added and ends the search. Otherwise each non-dynamic loaded assembly is asked
        /// in turn, and the first license accepted is added. A library license without AllowPlugIn
        /// is accepted only when its assembly shares the entry assembly's public key token.
        /// </summary>
        private static void ReadLicenseContext(List<SA3ComponentLicense> licenses, LicenseContext context, ProductType productType, SA3RuntimeTrace trace)
        {
            var targetAsm = Assembly.GetEntryAssembly();
            var data = context.GetSavedLicenseKey(productType, null);
            if (!string.IsNullOrEmpty(data))
            {
                // An unparsable key is traced as invalid, and the search then moves on to the
                // per-assembly keys.
                var item = ReadLicenseContextCore(data, productType);
                if (item != null)
                {
                    licenses.Add(item);
                    trace.AppLicxFound(targetAsm, item.DisplayName);
                    return;
                }
                else
                {
                    trace.AppLicxInvalid(targetAsm);
                }
            }
            else if (targetAsm != null)
            {
                trace.AppLicxNotFound(targetAsm);
            }

            // Without an entry assembly the per-assembly pass is skipped, because the plug-in
            // check compares against it.
            var entry = Assembly.GetEntryAssembly();
            if (entry == null) { return; }
            var asmList = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var asm in asmList)
            {
                if (asm.IsDynamic) { continue; }
                data = context.GetSavedLicenseKey(productType, asm);
                if (!string.IsNullOrEmpty(data))
                {
                    var license = ReadLicenseContextCore(data, productType);
                    if (license == null)
                    {
                        // A key that fails to parse is traced, and the next assembly is tried.
                        trace.LibLicxInvalid(asm);
                        continue;
                    }
                    else if (!license.AllowPlugIn)
                    {
                        if (!HasSamePublicKeyToken(asm, entry))
                        {
                            trace.LibLicxPluginRequired(asm, license.DisplayName);
                            continue;
                        }
                    }
                    licenses.Add(license);
                    trace.LibLicxFound(asm, license.DisplayName);
                    // Only the first accepted library license is taken, and later assemblies are
                    // not examined.
                    break;
                }
            }
        }

        /// <summary>
        /// Parses the four-field string written by WriteLicenseContext. Any other field count, any
        /// parse or decode exception, or a null from Unpack gives null. Unlike the
        /// embedded-resource format, the time here is in milliseconds and Unpack receives the
        /// product code.
        /// </summary>
        private static SA3RunTimeLicense ReadLicenseContextCore(string data, ProductType productType)
        {
            var items = data.Split(new char[] { ';' });
            // Base64 text contains no ';', so data written by WriteLicenseContext always splits
            // into exactly four parts.
            if (items.Length != 4) { return null; }

            // time in milliseconds
            // instance id
            // instance name (base64)
            // license data (base64)

            try
            {
                var time = DateTimeOffset.FromUnixTimeMilliseconds(long.Parse(items[0], CultureInfo.InvariantCulture));
                var instanceId = Guid.Parse(items[1]);
                var instanceName = Crypto.TextFromBase64(items[2]);
                var nativeData = Crypto.TextFromBase64(items[3]);
                var data1 = LicensePacker.Unpack(nativeData, instanceId, instanceName, productType.Code);
                // Unpack checks the native data against instance ID, instance name and product
                // code; a null result rejects the key.
                if (data1 == null) { return null; }
                return new SA3RunTimeLicense(data1, nativeData, time, instanceName);
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Compares hex tokens case-insensitively. An assembly without a token in the first
        /// argument never matches, even if the second has no token either.
        /// </summary>
        private static bool HasSamePublicKeyToken(Assembly asm1, Assembly asm2)
        {
            var key1 = GetAssemblyPublicKeyToken(asm1);
            if (!string.IsNullOrEmpty(key1))
            {
                var key2 = GetAssemblyPublicKeyToken(asm2);
                if (string.Compare(key1, key2, StringComparison.OrdinalIgnoreCase) == 0) { return true; }
            }
            return false;
        }

        /// <summary>
        /// Returns the token as uppercase hex with no dashes, e.g. bytes 0xAB, 0x01 become "AB01".
        /// No token, or any exception, gives an empty string.
        /// </summary>
        private static string GetAssemblyPublicKeyToken(Assembly asm)
        {
            try
            {
                var bytes = asm.GetName().GetPublicKeyToken();
                if (bytes != null && bytes.Length > 0)
                {
                    return BitConverter.ToString(bytes).Replace("-", string.Empty);
                }
            }
            catch
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// Scans the entry assembly first, passing it as both lib and app, then every other loaded
        /// assembly as a library of that app. With no entry assembly, app is null for all of them.
        /// </summary>
        private static void GetRunTimeLicenseNative(List<SA3ComponentLicense> licenses, ProductType product, SA3RuntimeTrace trace)
        {
            var app = Assembly.GetEntryAssembly();
            if (app != null)
            {
                GetRunTimeLicenseNativeCore(licenses, product, app, app, trace);
            }
            var asmList = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var asm in asmList)
            {
                // Library assemblies
                if (asm != app)
                {
                    GetRunTimeLicenseNativeCore(licenses, product, asm, app, trace);
                }
            }
        }

        /// <summary>
        /// Reads each manifest resource ending in .sa3licx line by line and adds each line accepted
        /// as a license. An exception while reading one resource is swallowed, and the scan goes on
        /// with the next resource. Dynamic assemblies are skipped because they do not support
        /// listing manifest resources.
        /// </summary>
        private static void GetRunTimeLicenseNativeCore(List<SA3ComponentLicense> licenses, ProductType product, Assembly lib, Assembly app, SA3RuntimeTrace trace)
        {
            if (lib.IsDynamic)
            {
                return;
            }
            var names = lib.GetManifestResourceNames();
            // Set on a name match even if the resource turns out unreadable or has no valid line,
            // so only a complete absence of .sa3licx resources is traced.
            var found = false;
            foreach (var res in names)
            {
                // The suffix test is case-insensitive and accepts any resource namespace before
                // the suffix.
                if (res.EndsWith(".sa3licx", StringComparison.OrdinalIgnoreCase))
                {
                    found = true;
                    try
                    {
                        var stream = lib.GetManifestResourceStream(res);
                        if (stream == null) { continue; }
                        using (var sr = new StreamReader(stream))
                        {
                            while (!sr.EndOfStream)
                            {
                                var line = sr.ReadLine();
                                var lic = GetRunTimeLicenseNativeFromStream(product, lib, app, res, line, trace);
                                if (lic != null) { licenses.Add(lic); }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }

            // Special case: the entry assembly has no license resource
            if (!found && lib == app)
            {
                trace.Sa3licxNotFound(lib, "*.sa3licx");
            }
        }

        //
        // Format: Code;TargetName;Guid;Instance;Time;Data
        //
        private static SA3ComponentLicense GetRunTimeLicenseNativeFromStream(ProductType product, Assembly lib, Assembly app, string path, string line, SA3RuntimeTrace trace)
        {
            // Lines for other products are skipped without a trace entry; only lines that start
            // with this code are parsed and traced.
            if (string.IsNullOrEmpty(line)) { return null; }

            // The line must start with the product code
            if (!line.StartsWith(product.Code, StringComparison.OrdinalIgnoreCase)) { return null; }

            string runtimeTarget;
            var lic = ParseNativeLicenseData(line, out runtimeTarget);
            if (lic == null)
            {
                trace.Sa3licxInvalid(lib, path);
                return null;
            }
            // Strips a trailing .exe or .dll so the target compares with module names that are
            // stripped the same way.
            runtimeTarget = RemoveFileSuffix(runtimeTarget);

            // The entry assembly must itself be the named target. A library is accepted when the
            // target names the app and the library, or, for plug-in licenses, the library alone.
            // Example: the line target "MyApp.MyLib.dll" becomes "MyApp.MyLib", which matches
            // library MyLib loaded by an app named MyApp.
            if (lib == app)
            {
                if (VerifyTargetAppName(lib, runtimeTarget))
                {
                    trace.Sa3licxFound(lib, path, lic.DisplayName, runtimeTarget);
                    return lic;
                }
                // An entry-assembly line with a different target is rejected without trying the
                // library rules.
                trace.Sa3licxInvalidTarget(lib, path, lic.DisplayName, runtimeTarget, app);
            }
            else if (VerifyTargetAppLibName(lib, app, runtimeTarget))
            {
                trace.Sa3licxFound(lib, path, lic.DisplayName, runtimeTarget);
                return lic;
            }
            else if (lic.AllowPlugIn && VerifyTargetLibName(lib, runtimeTarget))
            {
                trace.Sa3licxFound(lib, path, lic.DisplayName, runtimeTarget);
                return lic;
            }
            else
            {
                trace.Sa3licxInvalidTarget(lib, path, lic.DisplayName, runtimeTarget, app);
            }

            return null;
        }

        /// <summary>
        /// Parses Code;TargetName;Guid;Instance;Time;Data. Fields after the sixth are ignored, and
        /// fewer than six fields give null. Here time is in Unix seconds and Unpack gets no product
        /// code, unlike the LicenseContext format.
        /// </summary>
        private static SA3RunTimeLicense ParseNativeLicenseData(string licenseLine, out string targetName)
        {
            targetName = string.Empty;
            var items = licenseLine.Split(new char[] { ';' });
            if (items.Length < 6) { return null; }

            try
            {
                // code ignored
                targetName = Crypto.TextFromBase64(items[1]);
                var id = Guid.Parse(items[2]);
                var instanceName = Crypto.TextFromBase64(items[3]);
                var time = DateTimeOffset.FromUnixTimeSeconds(long.Parse(items[4], CultureInfo.InvariantCulture));
                var nativeData = Crypto.TextFromBase64(items[5]);
                var data = LicensePacker.Unpack(nativeData, id, instanceName, null);
                if (data == null) { return null; }
                return new SA3RunTimeLicense(data, nativeData, time, instanceName);
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Accepts when the target names the library and both assemblies share a public key token,
        /// or when stripping an app prefix leaves a name that matches the library. The prefix is
        /// tried first as the app's token, then as its simple name. With no app, only the library
        /// name is checked.
        /// </summary>
        private static bool VerifyTargetAppLibName(Assembly lib, Assembly app, string targetName)
        {
            try
            {
                if (app == null) { return VerifyTargetLibName(lib, targetName); }
                if (VerifyTargetLibName(lib, targetName) && HasSamePublicKeyToken(lib, app))
                {
                    return true;
                }

                // Try remove prefix from targetName
                // App could be library calling itself
                var removed = false;
                var key = GetAssemblyPublicKeyToken(app);
                if (!string.IsNullOrEmpty(key))
                {
                    // The name prefix is tried only if the token prefix did not match. Example:
                    // for an app named MyApp with token AB01, both "AB01.MyLib" and "MyApp.MyLib"
                    // reduce to "MyLib".
                    removed = RemoveTargetPrefix(ref targetName, key);
                }
                if (!removed)
                {
                    var name = app.GetName().Name;
                    if (!string.IsNullOrEmpty(name))
                    {
                        removed = RemoveTargetPrefix(ref targetName, name);
                    }
                }

                if (!removed) { return false; }
                return VerifyTargetLibName(lib, targetName);
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// For an app with no file location, compares the target with the file name of the first
        /// command-line argument. If the location is set, or that comparison fails, it falls back
        /// to VerifyTargetLibName. Any exception gives false.
        /// </summary>
        private static bool VerifyTargetAppName(Assembly app, string targetName)
        {
            try
            {
                // ASP.NET runtime doesn't have app.Location
                if (string.IsNullOrEmpty(app.Location))
                {
                    var current = Assembly.GetEntryAssembly();

                    // Point to itself and target module matches
                    if (app == current)
                    {
                        // The file name loses a trailing .exe or .dll before comparison, e.g.
                        // "Host.exe" becomes "Host".
                        var name = RemoveFileSuffix(new FileInfo(Environment.GetCommandLineArgs()[0]).Name);
                        if (string.Compare(name, targetName, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            return true;
                        }
                    }
                }
                return VerifyTargetLibName(app, targetName);
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Accepts when the target equals the assembly's public key token or the name of any loaded
        /// module without .exe or .dll. All comparisons ignore case.
        /// </summary>
        private static bool VerifyTargetLibName(Assembly lib, string targetName)
        {
            // Matches assembly public key token
            var key = GetAssemblyPublicKeyToken(lib);
            if (!string.IsNullOrEmpty(key))
            {
                if (targetName.Equals(key, StringComparison.OrdinalIgnoreCase)) { return true; }
            }

            // Matches target  modules.
            // Some assemblies may derived from framework assemblies and don't match the module name.
            // Note it's special for framework assemblies: they are strong-named, but the names are
            // always short names that doesn't match name defined in manifest.
            // So we have to scan all module names.
            var modules = lib.GetLoadedModules();
            foreach (var module in modules)
            {
                var name = RemoveFileSuffix(module.Name);

                // ScopeName of module doesn't have suffix
                if (name.StartsWith("<") && name.EndsWith(">"))
                {
                    // A name wrapped in angle brackets carries no file name, so the ScopeName,
                    // also stripped of .exe or .dll, is compared instead.
                    name = RemoveFileSuffix(module.ScopeName);
                }

                // Matches assembly target module
                if (string.Compare(name, targetName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Removes the prefix plus a dot from the start of targetName, ignoring case, and reports
        /// whether it did. Example: prefix "MyApp" turns "myapp.MyLib" into "MyLib". An empty
        /// prefix reports true and leaves the name unchanged.
        /// </summary>
        private static bool RemoveTargetPrefix(ref string targetName, string prefix)
        {
            if (string.IsNullOrEmpty(prefix)) { return true; }

            // Name starts with prefix, it's the library calling itself.
            var temp = prefix + ".";
            if (targetName.StartsWith(temp, StringComparison.OrdinalIgnoreCase))
            {
                targetName = targetName.Substring(temp.Length);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Example: "Tool.DLL" becomes "Tool", while "Tool.so" is returned unchanged. A null
        /// filename throws.
        /// </summary>
        private static string RemoveFileSuffix(string filename)
        {
            if (filename.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) ||
                filename.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
            {
                // Cutting down extension name (4 bytes) is safe.
                // If case not matching, OS is case-insensitive
                // always represents as SOMETHING.DLL
                filename = filename.Substring(0, filename.Length - 4);
            }
            return filename;
        }

        internal static void AddDesignTimeApp(string app)
        {
            // Lower-cases with the current culture, the same ToLower used for the lookup in
            // VerifyDesignTimeEnvironment.
            app = app.ToLower();
            designTimeAppSet.Add(app);
        }

        //
        // Check if it is excecuted in VS design time,
        // this method does not need to be that rigorous
        //
        internal static bool VerifyDesignTimeEnvironment()
        {
            // 1. AppDomainManager that is invoked by the VS design-time host
            var domainManager = AppDomain.CurrentDomain.DomainManager;
            // The checks run in order and the first match returns true. The domain-manager test
            // compares only the short type name, ordinally and case-sensitively.
            if (domainManager != null &&
                string.CompareOrdinal(domainManager.GetType().Name, "VsAppDomainManager") == 0)
            {
                return true;
            }

            // 2. Environment variable that is specified by the VS design-time host
            if (string.Compare(Environment.GetEnvironmentVariable("SA3LicenseMode"), "Design",
                StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }

            // 3. try to detect the current app contains UserControlTestContainer/License Data Collector (Legacy, maybe not reliable)
            if (designTimeAppSet.Contains(Assembly.GetEntryAssembly()?.GetName().Name?.ToLower()))
            {
                return true;
            }

            // A missing entry assembly or name makes the lookup key null, and HashSet.Contains
            // returns false for null, so control reaches here.
            return false;
        }

        /// <summary>
        /// Looks for the tool in four places in order: the global root under WinUIFolder, the
        /// global root, the local root under WinUIFolder and the local root. The first path that
        /// exists is started through the shell. If none exists nothing runs, and an exception from
        /// the start is swallowed.
        /// </summary>
        internal static void RunActivateTool()
        {
            var ps = Path.Combine(FileHelper.RootPathGlobal, FileHelper.WinUIFolder, FileHelper.GARRITO_TOOL_UI);
            if (!File.Exists(ps))
            {
                ps = Path.Combine(FileHelper.RootPathGlobal, FileHelper.GARRITO_TOOL_UI);
                if (!File.Exists(ps))
                {
                    ps = Path.Combine(FileHelper.RootPathLocal, FileHelper.WinUIFolder, FileHelper.GARRITO_TOOL_UI);
                    if (!File.Exists(ps))
                    {
                        ps = Path.Combine(FileHelper.RootPathLocal, FileHelper.GARRITO_TOOL_UI);
                    }
                }
            }

            if (File.Exists(ps))
            {
                var psi = new ProcessStartInfo
                {
                    FileName = ps,
                    UseShellExecute = true
                };

                // Just guarantee the app can be called
                // Cannot guarantee the license for every product activated
                try
                {
                    Process.Start(psi);
                }
                catch
                {
                }
            }
        }
    }
}
