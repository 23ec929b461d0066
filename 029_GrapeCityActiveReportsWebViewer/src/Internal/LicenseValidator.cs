/*
 * Gathers the licenses that apply to a product from two sources and hands them to a
 * ProductLicense: products installed on the machine, read through ProductRegistry, and runtime
 * keys found in the license context or in embedded ".sa3licx" resources. Both paths cache what
 * they load in static dictionaries, guarded by a check, a lock and a second check, so each product
 * is loaded at most once per process. Both then keep only entries whose product Guid matches,
 * whose state is not Invalid, which list the requested feature and which the descriptor accepts.
 * SaveInstance writes the same four-part key that ParseAppLicx reads back. LicenseLogger writes
 * diagnostic log files only when a log folder is configured, and any error it raises is swallowed
 * by the callers.
 */
namespace GrapeCity.ActiveReports.Web.Viewer.Internal {
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;

    #endregion

    /// <summary>
    /// 提供制品许可证的验证服务。
    /// </summary>
    internal static class LicenseValidator {
        /// <summary>
        /// Caches the installed product per upper-cased product code. A null result is cached too,
        /// so a product that is not installed is not looked up again.
        /// </summary>
        private static Dictionary<string, InstalledProduct> productDict = new Dictionary<string, InstalledProduct>();
        /// <summary>
        /// Caches the sorted runtime license list per full name from GetFullName. An empty list is
        /// cached as well.
        /// </summary>
        private static Dictionary<string, List<LicenseInfo>> runtimeDict = new Dictionary<string, List<LicenseInfo>>();
        /// <summary>
        /// Holds entry-assembly names in lower case; IsDesignTime lower-cases the name before it
        /// looks it up here.
        /// </summary>
        private static HashSet<string> designTimeAppSet = new HashSet<string>();
        /// <summary>
        /// 构造函数，用于添加预置的设计时应用。
        /// </summary>
        static LicenseValidator() {
            // These four names are seeded before any member runs, so IsDesignTime treats entry
            // assemblies with these names (in any case) as design-time hosts.
            AddDesignTimeApp("UserControlTestContainer");
            AddDesignTimeApp("WpfSurface");
            AddDesignTimeApp("DesignToolsServer");
            AddDesignTimeApp("testhost");
        }
        /// <summary>
        /// 获取制品完整标识。
        /// </summary>
        /// <param name="feature">特性标识。</param>
        /// <param name="code">制品编码。</param>
        /// <param name="version">制品版本。</param>
        /// <returns></returns>
        private static string GetFullName(string feature, string code, Version version) {
            // A null or empty feature is left out of the name, so "ab" with version 1.2 gives
            // "GARRITO.AB, 1.2".
            if (string.IsNullOrEmpty(feature)) {
                // Codes and features are upper-cased, so "ab" with feature "x" and version 1.2
                // gives "GARRITO.AB.X, 1.2".
                return string.Format("GARRITO.{0}, {1}", code.ToUpperInvariant(), version);
            } else {
                return string.Format("GARRITO.{0}.{1}, {2}", code.ToUpperInvariant(), feature.ToUpperInvariant(), version);
            }
        }
        /// <summary>
        /// 从本机已安装的制品中加载开发时许可证。
        /// </summary>
        /// <param name="license">许可证集合。</param>
        /// <param name="feature">特性标识。</param>
        /// <param name="productDescriptor">制品描述。</param>
        private static void LoadFromDeploy(ProductLicense license, string feature, LicensedProduct productDescriptor) {
            #region anon transfer

            // The filter lambda below reads the descriptor and the feature through this object.
            var l = new
            {
                productDescriptor,
                feature
            };

            #endregion

            #region line l0

            // The upper-cased code is the cache key, so "ab" and "AB" share one entry.
            string productKey = l.productDescriptor.Code.ToUpperInvariant();
            InstalledProduct product;

            #endregion

            #region line l1

            // The first lookup runs without the lock, so the common cached case does not contend
            // on it.
            if (!productDict.TryGetValue(productKey, out product)) {
                #region line l2

                lock (productDict) {
                    #region line l3

                    // The lookup is repeated under the lock because another thread may have added
                    // the key between the first check and taking the lock; without it Add would
                    // throw on a duplicate key.
                    if (!productDict.TryGetValue(productKey, out product)) {
                        #region line l4

                        // GetProduct may drop build-only licenses before the product is cached, so
                        // the cached copy is already filtered.
                        product = GetProduct(productKey);

                        #endregion

                        #region line l5

                        productDict.Add(productKey, product);

                        #endregion

                    }

                    #endregion

                }

                #endregion

            }

            #endregion

            #region line l6

            // Logging errors are swallowed so that a failing log write cannot stop licenses from
            // loading.
            try {
                #region line l7

                if (LicenseLogger.IsLogEnabled()) {
                    #region line l8

                    LicenseLogger.LogProductInfo(l.feature, l.productDescriptor, product);

                    #endregion

                }

                #endregion

            } catch {
            }

            #endregion

            #region line l9

            // When no product is installed, nothing is added and the license keeps whatever it
            // already holds.
            if (product != null) {
                #region line l10

                // The feature here is the productCode passed to GetLicenses, so an entry must list
                // that code among its features unless it is null or empty. The sequence is
                // deferred and is filtered as it is enumerated.
                IEnumerable<LicenseInfo> enumerable = product.Licenses.Where(l11 => l11.ProductId == l.productDescriptor.Guid && l11.State != GARRITO.ActivationState.Invalid && (string.IsNullOrEmpty(l.feature) || l11.Features.Contains(l.feature)) && l.productDescriptor.Accepts(l11));

                #endregion

                license.AddLicenses(enumerable, l.productDescriptor);
            }

            #endregion

        }
        /// <summary>
        /// 获取制品。
        /// </summary>
        /// <param name="productKey"></param>
        /// <returns></returns>
        private static InstalledProduct GetProduct(string productKey) {
            // Returns null when the registry has no product for the key; null is passed on and
            // cached by the caller.
            InstalledProduct product = ProductRegistry.LoadProduct(productKey);
            if (product != null) {
                // Outside the process that IsDevelopment detects, licenses whose LocalUsage equals
                // "build-only" (ignoring case) are removed from the product's own list.
                if (!IsDevelopment()) {
                    product.Licenses.RemoveAll(b => string.Compare(b.LocalUsage, "build-only", StringComparison.OrdinalIgnoreCase) == 0);
                }
            }

            return product;
        }
        /// <summary>
        /// 判断当前进程是否为许可证编译器（lc）。
        /// </summary>
        /// <returns></returns>
        private static bool IsDevelopment() {
            // GetEntryAssembly can return null, for example when the process is not started from a
            // managed executable; in that case the result is false.
            var entry = System.Reflection.Assembly.GetEntryAssembly();
            if (entry != null) {
                var name = entry.FullName;
                // Both tests ignore case. The full name has to begin with "lc" and end with this
                // exact public key token text.
                if (name != null && name.StartsWith("lc", StringComparison.OrdinalIgnoreCase) && name.EndsWith("PublicKeyToken=b03f5f7f11d50a3a", StringComparison.OrdinalIgnoreCase)) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 获取一批代表指定制品列表的开发时许可授权。
        /// </summary>
        /// <param name="productCode">制品编码。</param>
        /// <param name="productDescriptor">制品描述。</param>
        /// <returns></returns>
        [SuppressMessage("CodeQuality", "IDE0079:删除不必要的取消禁止", Justification = "<挂起>")]
        #pragma warning disable CA1806 // 不检查结果。
        internal static ProductLicense GetLicenses(string productCode, LicensedProduct productDescriptor) {
            #region line l0

            // The flag is false on this installed-product path and true on the runtime path in
            // GetLicensesInRuntime.
            var license = new ProductLicense(false, productCode, productDescriptor);
            #pragma warning restore CA1806 // 不检查结果。

            #endregion

            #region line l1

            // productCode is passed as the feature filter, while the installed product is looked
            // up by the descriptor's Code.
            LoadFromDeploy(license, productCode, productDescriptor);

            #endregion

            #region line l2

            return license;

            #endregion

        }

        /// <summary>
        /// Loads installed licenses for several descriptors into one ProductLicense, in array
        /// order.
        /// </summary>
        internal static ProductLicense GetLicenses(string productCode, params LicensedProduct[] productDescriptors) {
            // The first descriptor sets up the ProductLicense; First throws on an empty array.
            var license = new ProductLicense(false, productCode, productDescriptors.First());
            foreach (var @this in productDescriptors) {
                // Each descriptor adds its own matching licenses to the shared license object.
                LoadFromDeploy(license, productCode, @this);
            }
            return license;
        }

        /// <summary>
        /// 从运行时许可文件中加载许可证。
        /// </summary>
        /// <param name="license">许可证集合。</param>
        /// <param name="feature">特性标识。</param>
        /// <param name="productDescriptor">制品描述。</param>
        private static void LoadFromRuntime(ProductLicense license, string feature, LicensedProduct productDescriptor) {
            #region anon transfer

            // The filter lambda below reads the descriptor and the feature through this object.
            var v = new
            {
                productDescriptor,
                feature
            };

            #endregion

            #region line v0

            // The key type carries the feature, code and version. Its AssemblyQualifiedName comes
            // from GetFullName, so code "ab", feature "x" and version 1.2 give the cache key
            // "GARRITO.AB.X, 1.2".
            var product = new LicenseKeyType(v.feature, v.productDescriptor.Code, v.productDescriptor.Version);
            string fullName = product.AssemblyQualifiedName;

            #endregion

            #region line v1

            List<LicenseInfo> licenses;

            #endregion

            #region line v2

            // Same check, lock, check pattern as LoadFromDeploy, so the runtime sources for a full
            // name are scanned only once per process.
            if (!runtimeDict.TryGetValue(fullName, out licenses)) {
                #region line v3

                lock (runtimeDict) {
                    #region line v4

                    if (!runtimeDict.TryGetValue(fullName, out licenses)) {
                        #region line v5

                        // license.Settings receives the found, not-found and invalid events that
                        // the loaders report.
                        licenses = GetLicensesFromRuntime(product, license.Settings);

                        #endregion

                        #region line v6

                        runtimeDict.Add(fullName, licenses);

                        #endregion

                    }

                    #endregion

                }

                #endregion

            }

            #endregion

            #region line v7

            if (licenses != null) {
                #region line v8

                // The filter only reads the cached list, so every ProductLicense built for this
                // full name sees the same unfiltered cache.
                IEnumerable<LicenseInfo> enumerable = licenses.Where(l9 => l9.ProductId == v.productDescriptor.Guid && l9.State != GARRITO.ActivationState.Invalid && (string.IsNullOrEmpty(v.feature) || l9.Features.Contains(v.feature)) && v.productDescriptor.Accepts(l9));

                #endregion

                #region line v10

                license.AddLicenses(enumerable, v.productDescriptor);

                #endregion

            }

            #endregion

        }
        /// <summary>
        /// 获取一批代表指定制品列表的运行时许可证。
        /// </summary>
        /// <param name="productCode">制品编码。</param>
        /// <param name="productDescriptor">制品描述。</param>
        /// <returns></returns>
        [SuppressMessage("CodeQuality", "IDE0079:删除不必要的取消禁止", Justification = "<挂起>")]
        #pragma warning disable CA1806
        internal static ProductLicense GetLicensesInRuntime(string productCode, LicensedProduct productDescriptor) {
            #region line l0

            // Same as GetLicenses, but the ProductLicense is created with true and filled from
            // runtime sources.
            var license = new ProductLicense(true, productCode, productDescriptor);
            #pragma warning restore CA1806

            #endregion

            #region line l1

            // productCode again serves as the feature filter.
            LoadFromRuntime(license, productCode, productDescriptor);

            #endregion

            #region line l2

            return license;

            #endregion

        }

        /// <summary>
        /// Loads runtime licenses for several descriptors into one ProductLicense. The first
        /// descriptor sets it up, and an empty array makes First throw.
        /// </summary>
        internal static ProductLicense GetLicensesInRuntime(string productCode, params LicensedProduct[] productDescriptors) {
            var license = new ProductLicense(true, productCode, productDescriptors.First());
            foreach (var @this in productDescriptors) {
                // Each descriptor uses its own cache entry, keyed by its code and version with the
                // shared productCode as feature.
                LoadFromRuntime(license, productCode, @this);
            }

            return license;
        }
        /// <summary>
        /// 获取所有的运行时许可证实例描述数据。
        /// </summary>
        /// <param name="product">制品描述。</param>
        /// <param name="binder">警告记录。</param>
        /// <returns></returns>
        private static List<LicenseInfo> GetLicensesFromRuntime(LicenseKeyType product, LicenseTraceLog binder) {
            // Results are collected from the license context first and from embedded resources
            // second. The sort afterwards sets the final order, not the order in which sources
            // were read.
            var list = new List<LicenseInfo>();

            // app licx by License.Load() or LicenseManager.CurrentContext
            try {
                // The current context is cleared and then read back, so LoadFromAppLicx gets the
                // context LicenseManager supplies when none is set; the saved context is put back
                // afterwards.
                var saved = LicenseManager.CurrentContext;
                LicenseManager.CurrentContext = null;

                // Any exception in these steps is swallowed, and the list goes on with whatever
                // the resource scan finds.
                LoadFromAppLicx(list, LicenseManager.CurrentContext, product, binder);

                LicenseManager.CurrentContext = saved;
            } catch {
            }

            // Runs whether or not the context lookup succeeded, so embedded keys are always
            // scanned.
            LoadFromSA3licx(list, product, binder);

            // LicenseInfo.Compare sets the order that later filtering and AddLicenses see.
            list.Sort(LicenseInfo.Compare);

            try {
                if (LicenseLogger.IsLogEnabled()) {
                    LicenseLogger.LogLicenseInfo(product.Code, product.Feature, list);
                }
            } catch {
            }

            return list;
        }

        /// <summary>
        /// 用指定许可数据保存许可证。
        /// </summary>
        /// <param name="context">运行时许可上下文。</param>
        /// <param name="feature">特性标识。</param>
        /// <param name="product">制品描述。</param>
        /// <param name="licensed">许可证。</param>
        internal static void SaveInstance(LicenseContext context, string feature, LicensedProduct product, FileLicense licensed) {
            // Nothing is saved when the license or its native data is missing.
            if (licensed == null || licensed.NativeData == null) {
                return;
            }

            var instance = ProductRegistry.CreateInstanceData();

            // Four fields: current UTC time in Unix milliseconds, the instance Guid as 32 hex
            // digits without hyphens, and the instance name and native data as Base64. None of
            // these contain ';', so ParseAppLicx splits the key back into exactly four parts.
            var chunks = new List<string> {
                DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString(CultureInfo.InvariantCulture),
                instance.InstanceID.ToString("N"),
                LicenseHelper.ToBase64(instance.InstanceName),
                LicenseHelper.ToBase64(licensed.NativeData)
            };

            string savedKey = string.Join(";", chunks);

            // Stored under a key type built from the same feature, code and version, so a later
            // GetSavedLicenseKey with the matching LicenseKeyType can find it.
            context.SetSavedLicenseKey(new LicenseKeyType(feature, product.Code, product.Version), savedKey);
        }

        /// <summary>
        /// 加载app.licx。
        /// </summary>
        /// <param name="list">将获取到的运行时许可证列表实例追加到列表尾部。</param>
        /// <param name="context">运行时许可上下文。</param>
        /// <param name="product">制品描述。</param>
        /// <param name="binder">警告记录。</param>
        private static void LoadFromAppLicx(List<LicenseInfo> list, LicenseContext context, LicenseKeyType product, LicenseTraceLog binder) {
            // The entry assembly is used only in trace events and for the public key comparison;
            // it may be null.
            var entry = System.Reflection.Assembly.GetEntryAssembly();

            // A null assembly asks the context for the application-level key first.
            string savedKey = context.GetSavedLicenseKey(product, null);
            if (!string.IsNullOrEmpty(savedKey)) {
                var instanceInfo = ParseAppLicx(savedKey, product);

                // A valid application key ends the search, so library keys are not examined.
                if (instanceInfo != null) {
                    list.Add(instanceInfo);

                    binder.AppLicxFound(entry, instanceInfo.DisplayName);

                    return;
                } else {
                    // An invalid application key is logged, and the search goes on through the
                    // libraries.
                    binder.AppLicxInvalid(entry);
                }
            } else if (entry != null) {
                binder.AppLicxNotFound(entry);
            }

            // Without an entry assembly the library search is skipped, because the plug-in rule
            // below compares against the entry's public key.
            if (entry == null) {
                return;
            }

            // find in libraries
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies()) {
                // Dynamic assemblies are skipped.
                if (asm.IsDynamic) {
                    continue;
                }

                savedKey = context.GetSavedLicenseKey(product, asm);
                if (!string.IsNullOrEmpty(savedKey)) {
                    var instanceInfo = ParseAppLicx(savedKey, product);
                    if (instanceInfo == null) {
                        binder.LibLicxInvalid(asm);
                    } else if (!instanceInfo.AllowPlugIn && !IsSamePublicKey(asm, entry)) {
                        binder.LibLicxPluginRequired(asm, instanceInfo.DisplayName);
                    } else {
                        list.Add(instanceInfo);

                        binder.LibLicxFound(asm, instanceInfo.DisplayName);

                        // Only the first acceptable library key is added. Invalid keys and keys
                        // that need plug-in rights let the loop continue.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 从app.licx保存的许可数据中创建一个运行时许可证实例。
        /// </summary>
        /// <param name="savedKey">app.licx保存的许可数据。</param>
        /// <param name="product">制品描述。</param>
        /// <returns></returns>
        private static BuildLicense ParseAppLicx(string savedKey, LicenseKeyType product) {
            // The key must have exactly four parts, the layout SaveInstance writes.
            var chunks = savedKey.Split(';');
            if (chunks.Length != 4) {
                return null;
            }

            try {
                // The first part is in Unix milliseconds, unlike the seconds used by
                // ParseLicenseKey.
                var instanceTime = DateTimeOffset.FromUnixTimeMilliseconds(long.Parse(chunks[0], CultureInfo.InvariantCulture));
                var instanceId = Guid.Parse(chunks[1]);
                var instanceName = LicenseHelper.TextFromBase64(chunks[2]);
                var instance = LicenseHelper.TextFromBase64(chunks[3]);

                // The product code is given to Unpack here, while the sa3licx path passes null. A
                // null result marks the key as invalid.
                var data = LicenseUnpacker.Unpack(instance, instanceId, instanceName, product.Code);
                if (data == null) {
                    return null;
                }

                return new BuildLicense(data, instance, instanceTime, instanceName);
            } catch {
                return null;
            }
        }

        /// <summary>
        /// 判断两个程序集的强名称公钥是否相同。
        /// </summary>
        /// <param name="asm1">第一个程序集。</param>
        /// <param name="asm2">第二个程序集。</param>
        /// <returns></returns>
        private static bool IsSamePublicKey(Assembly asm1, Assembly asm2) {
            // An assembly without a token never matches, so two unsigned assemblies are not
            // treated as sharing a key.
            string key1 = GetPublicKeyToken(asm1);
            if (!string.IsNullOrEmpty(key1)) {
                string key2 = GetPublicKeyToken(asm2);
                // The hex strings are compared ignoring case.
                if (string.Compare(key1, key2, StringComparison.OrdinalIgnoreCase) == 0) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 获取程序集的强名称公钥。
        /// </summary>
        /// <param name="asm">一个程序集。</param>
        /// <returns></returns>
        private static string GetPublicKeyToken(Assembly asm) {
            try {
                // BitConverter renders bytes {0x0A, 0x1B} as "0A-1B", and removing the hyphens
                // gives "0A1B".
                byte[] token = asm.GetName().GetPublicKeyToken();
                if (token != null && token.Length > 0) {
                    return BitConverter.ToString(token).Replace("-", string.Empty);
                }
            } catch {
            }

            // Unsigned assemblies and any exception both give an empty string.
            return string.Empty;
        }

        /// <summary>
        /// 从制品附加许可资源（sa3licx）中加载运行时许可证列表。
        /// </summary>
        /// <param name="list">列表。</param>
        /// <param name="product">制品描述。</param>
        /// <param name="binder">警告记录。</param>
        private static void LoadFromSA3licx(List<LicenseInfo> list, LicenseKeyType product, LicenseTraceLog binder) {
            // all loaded assemblies
            var entry = System.Reflection.Assembly.GetEntryAssembly();
            // The entry assembly is scanned first, so its keys come ahead of library keys before
            // the final sort.
            if (entry != null) {
                LoadFromAssembly(list, product, entry, entry, binder);
            }

            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies()) {
                // The entry assembly is skipped here so it is not scanned twice. When there is no
                // entry, every assembly is scanned with a null entry.
                if (asm != entry) {
                    LoadFromAssembly(list, product, asm, entry, binder);
                }
            }
        }

        /// <summary>
        /// 从指定程序集中的sa3licx资源加载运行时许可证。
        /// </summary>
        /// <param name="list">将加载到的运行时许可证实例追加到此列表末尾。</param>
        /// <param name="product">制品描述。</param>
        /// <param name="asm">遍历到的当前程序集。</param>
        /// <param name="entry">进程所在可执行文件，用于追踪警告记录的程序集；不参与程序集查找。</param>
        /// <param name="binder">警告记录。</param>
        private static void LoadFromAssembly(List<LicenseInfo> list, LicenseKeyType product, System.Reflection.Assembly asm, System.Reflection.Assembly entry, LicenseTraceLog binder) {
            // Dynamic assemblies are skipped.
            if (asm.IsDynamic) {
                return;
            }

            var res = asm.GetManifestResourceNames();
            bool found = false;
            foreach (var name in res) {
                // Any resource name ending in ".sa3licx", ignoring case, is read. Its presence
                // sets found even if reading it fails.
                if (name.EndsWith(".sa3licx", StringComparison.OrdinalIgnoreCase)) {
                    found = true;
                    try {
                        using (var stream = asm.GetManifestResourceStream(name)) {
                            if (stream == null) {
                                // A missing stream skips this resource only.
                                continue;
                            }

                            using (var reader = new StreamReader(stream)) {
                                // Each line is one key; ParseSA3licx drops lines for other
                                // products.
                                while (!reader.EndOfStream) {
                                    var savedKey = reader.ReadLine();
                                    var info = ParseSA3licx(product, asm, entry, name, savedKey, binder);
                                    if (info != null) {
                                        list.Add(info);
                                    }
                                }
                            }
                        }
                    } catch {
                    }
                }
            }

            // The not-found event is reported only for the entry assembly, not for every library
            // without resources.
            if (!found && asm == entry) {
                binder.Sa3licxNotFound(asm, "*.sa3licx");
            }
        }

        /// <summary>
        /// 解析SA3licx文件中的运行时许可证实例描述。
        /// </summary>
        /// <param name="product">制品描述。</param>
        /// <param name="asm">许可资源所在程序集。</param>
        /// <param name="entry">进程所在的可执行程序集。</param>
        /// <param name="res">sa3licx资源名。</param>
        /// <param name="savedKey">sa3licx保存的许可数据。</param>
        /// <param name="binder">警告记录。</param>
        /// <returns></returns>
        private static LicenseInfo ParseSA3licx(LicenseKeyType product, System.Reflection.Assembly asm, System.Reflection.Assembly entry, string res, string savedKey, LicenseTraceLog binder) {
            // code;file;instance_id;instance_name;timestamp;instance
            if (string.IsNullOrEmpty(savedKey) || !savedKey.StartsWith(product.Code, StringComparison.OrdinalIgnoreCase)) {
                // Empty lines and lines that do not start with the product code (ignoring case)
                // are skipped without a trace event.
                return null;
            }

            // On failure file stays empty and the line is reported as invalid.
            BuildLicense info = ParseLicenseKey(savedKey, out string file);
            if (info == null) {
                binder.Sa3licxInvalid(asm, res);
                return null;
            }

            // The target name is compared without ".exe" or ".dll", so "Foo.dll" becomes "Foo".
            file = TrimExt(file);
            // Keys embedded in the entry assembly are checked only against the entry rules; the
            // library and plug-in rules are not tried.
            if (asm == entry) {
                if (CanLoadInEntryAssembly(asm, file)) {
                    binder.Sa3licxFound(asm, res, info.DisplayName, file);

                    return info;
                } else {
                    binder.Sa3licxInvalidTarget(asm, res, info.DisplayName, file, entry);

                    return null;
                }
            }

            // Library rules are tried first; the plug-in rule is used only when the key allows
            // plug-ins.
            if (CanLoadInLibraries(entry, asm, file)) {
                binder.Sa3licxFound(asm, res, info.DisplayName, file);

                return info;
            }

            if (info.AllowPlugIn) {
                if (CanLoadInPlugin(asm, file)) {
                    binder.Sa3licxFound(asm, res, info.DisplayName, file);

                    return info;
                }
            }

            // A key that parses but targets no matching assembly is reported with the entry
            // assembly and then dropped.
            binder.Sa3licxInvalidTarget(asm, res, info.DisplayName, file, entry);

            return null;
        }

        /// <summary>
        /// 解析授权密钥。
        /// </summary>
        /// <param name="savedKey">sa3licx保存的许可数据。</param>
        /// <param name="file">许可数据所针对的文件名。</param>
        /// <returns></returns>
        private static BuildLicense ParseLicenseKey(string savedKey, out string file) {
            // file is set before any return, so callers always get a non-null string.
            file = string.Empty;
            string[] chunks = savedKey.Split(';');
            // At least six parts are required and extra parts are ignored. Part 0, the code, was
            // already checked by ParseSA3licx.
            if (chunks.Length < 6) {
                return null;
            }

            try {
                file = LicenseHelper.TextFromBase64(chunks[1]);
                Guid uid = Guid.Parse(chunks[2]);
                string name = LicenseHelper.TextFromBase64(chunks[3]);
                // This timestamp is in Unix seconds, not milliseconds.
                DateTimeOffset instanceTime = DateTimeOffset.FromUnixTimeSeconds(long.Parse(chunks[4], CultureInfo.InvariantCulture));
                var instance = LicenseHelper.TextFromBase64(chunks[5]);

                // No product code is passed here, unlike ParseAppLicx. A null result marks the key
                // as invalid.
                LicenseData data = LicenseUnpacker.Unpack(instance, uid, name, null);
                if (data == null) {
                    return null;
                }

                return new BuildLicense(data, instance, instanceTime, name);
            } catch {
                return null;
            }
        }

        /// <summary>
        /// 判断程序集是否允许加载当前Sa3licx文件。
        /// </summary>
        /// <param name="entry">进程所在的可执行程序集。</param>
        /// <param name="asm">程序集。</param>
        /// <param name="file">Sa3licx文件。</param>
        /// <returns></returns>
        private static bool CanLoadInLibraries(System.Reflection.Assembly entry, System.Reflection.Assembly asm, string file) {
            try {
                // With no entry assembly, only the assembly's own token or module name can match.
                if (entry == null) {
                    return CanLoadInPlugin(asm, file);
                }

                // A direct match is enough when the library has the same public key token as the
                // entry assembly.
                if (CanLoadInPlugin(asm, file) && IsSamePublicKey(asm, entry)) {
                    return true;
                }

                bool result = false;

                // matched by public key of the entry assembly
                string key = GetPublicKeyToken(entry);
                if (!string.IsNullOrEmpty(key)) {
                    // SA3licxMatched changes file only on success, so the name check below still
                    // sees the full target.
                    result = SA3licxMatched(ref file, key);
                }

                // matched by name of the entry assembly
                if (!result) {
                    // Failing that, the entry's simple name is the prefix: with entry "App",
                    // "App.MyLib" leaves "MyLib".
                    string application = entry.GetName().Name;
                    if (!string.IsNullOrEmpty(application)) {
                        result = SA3licxMatched(ref file, application);
                    }
                }

                // The remainder must then name this assembly by its token or one of its module
                // names.
                if (result) {
                    // the rest of the file name names the library
                    return CanLoadInPlugin(asm, file);
                }
            } catch {
            }

            return false;
        }

        /// <summary>
        /// 判断程序集是否允许加载当前Sa3licx文件。
        /// </summary>
        /// <param name="asm">程序集。</param>
        /// <param name="file">Sa3licx文件。</param>
        /// <returns></returns>
        private static bool CanLoadInEntryAssembly(System.Reflection.Assembly asm, string file) {
            try {
                // An entry assembly with no file location matches when the target equals the
                // launched program's file name without extension; otherwise the plug-in rule
                // decides. Any exception gives false.
                if (string.IsNullOrEmpty(asm.Location) && asm == System.Reflection.Assembly.GetEntryAssembly() && string.Equals(TrimExt(new FileInfo(Environment.GetCommandLineArgs()[0]).Name), file, StringComparison.OrdinalIgnoreCase)) {
                    return true;
                }

                return CanLoadInPlugin(asm, file);
            } catch {
            }

            return false;
        }

        /// <summary>
        /// 判断插件程序集是否支持加载运行时许可证。
        /// </summary>
        /// <param name="plugin">插件程序集。</param>
        /// <param name="file">Sa3licx文件。</param>
        /// <returns></returns>
        private static bool CanLoadInPlugin(System.Reflection.Assembly plugin, string file) {
            // The target may be the assembly's public key token, compared ignoring case.
            string key = GetPublicKeyToken(plugin);
            if (!string.IsNullOrEmpty(key) && file.Equals(key, StringComparison.OrdinalIgnoreCase)) {
                return true;
            }

            // Otherwise a loaded module name without extension must equal the target, so module
            // "MyLib.dll" matches "mylib".
            foreach (var m in plugin.GetLoadedModules()) {
                string name = TrimExt(m.Name);
                // A name wrapped in angle brackets is replaced by the module's ScopeName without
                // extension.
                if (name.StartsWith("<") && name.EndsWith(">")) {
                    name = TrimExt(m.ScopeName);
                }

                if (string.Compare(name, file, StringComparison.OrdinalIgnoreCase) == 0) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 判断当前sa3licx文件是否能被匹配使用。
        /// </summary>
        /// <param name="file">sa3licx文件。</param>
        /// <param name="match">匹配串。</param>
        /// <returns></returns>
        private static bool SA3licxMatched(ref string file, string match) {
            // An empty match string counts as matched and leaves file unchanged.
            if (string.IsNullOrEmpty(match)) {
                return true;
            }

            // The prefix must be followed by a dot: "App" matches "App.MyLib" but not
            // "AppX.MyLib"; on success the prefix and dot are removed.
            string prefix = match + ".";
            if (file.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) {
                file = file.Substring(prefix.Length);
                return true;
            }

            return false;
        }

        /// <summary>
        /// 判断指定文件名末尾是否是以“.exe”或者“.dll”结尾，如是，则将其去除。
        /// </summary>
        /// <param name="text">文件名。</param>
        /// <returns>处理后的文件名。</returns>
        private static string TrimExt(string text) {
            // Only one extension is removed, ignoring case, so "a.dll.exe" becomes "a.dll" while
            // "a.txt" is unchanged.
            if (text.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) || text.EndsWith(".dll", StringComparison.OrdinalIgnoreCase)) {
                text = text.Substring(0, text.Length - 4);
            }

            return text;
        }
        /// <summary>
        /// 添加一个预置的设计时应用。
        /// </summary>
        /// <param name="applicationCode">应用编码。</param>
        internal static void AddDesignTimeApp(string applicationCode) {
            // Names are stored lower-cased; a null name throws, and a duplicate has no effect.
            applicationCode = applicationCode.ToLower();
            designTimeAppSet.Add(applicationCode);
        }

        /// <summary>
        /// 判定当前应用程序是否是设计时环境，如果是返回true。
        /// </summary>
        internal static bool IsDesignTime() {
            // Three checks in order: the AppDomainManager type name matched exactly, the
            // SA3LicenseMode variable equal to "Design" ignoring case, then the entry assembly
            // name in the seeded set.
            AppDomainManager adm = AppDomain.CurrentDomain.DomainManager;
            if (adm != null && string.CompareOrdinal(adm.GetType().Name, "VsAppDomainManager") == 0) {
                return true;
            }

            if (string.Compare(Environment.GetEnvironmentVariable("SA3LicenseMode"), "Design", StringComparison.OrdinalIgnoreCase) == 0) {
                return true;
            }

            // A null entry assembly gives a null name and skips the set lookup.
            string appName = Assembly.GetEntryAssembly()?.GetName().Name;
            if (!string.IsNullOrEmpty(appName) && designTimeAppSet.Contains(appName.ToLower())) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 打开WinUI工具。
        /// </summary>
        internal static void OpenWinUI() {
            // Candidates are tried in order: the global root's WinUI folder, the global root, the
            // local root's WinUI folder, then the local root.
            string sa3tool = Path.Combine(LicenseStorage.RootPathGlobal, LicenseStorage.WinUIFolder, LicenseStorage.GARRITO_TOOL_UI);
            if (!File.Exists(sa3tool)) {
                sa3tool = Path.Combine(LicenseStorage.RootPathGlobal, LicenseStorage.GARRITO_TOOL_UI);
            }

            if (!File.Exists(sa3tool)) {
                sa3tool = Path.Combine(LicenseStorage.RootPathLocal, LicenseStorage.WinUIFolder, LicenseStorage.GARRITO_TOOL_UI);
            }

            if (!File.Exists(sa3tool)) {
                sa3tool = Path.Combine(LicenseStorage.RootPathLocal, LicenseStorage.GARRITO_TOOL_UI);
            }

            // When no candidate exists nothing happens; a failed start is swallowed.
            if (File.Exists(sa3tool)) {
                var wi = new ProcessStartInfo {
                    FileName = sa3tool,
                    UseShellExecute = true
                };

                try {
                    Process.Start(wi);
                } catch {
                }
            }
        }
        /// <summary>
        /// 用作许可证键的授权类型信息
        /// </summary>
        private class LicenseKeyType : TypeDelegator {
            /// <summary>
            /// 特性名
            /// </summary>
            private string feature;
            /// <summary>
            /// 制品编码
            /// </summary>
            private string code;
            /// <summary>
            /// 制品版本
            /// </summary>
            private Version version;

            /// <summary>
            /// 构造函数
            /// </summary>
            /// <param name="feature"></param>
            /// <param name="code"></param>
            /// <param name="version"></param>
            public LicenseKeyType(string feature, string code, Version version) {
                // The type holds only these values; AssemblyQualifiedName builds the cache and
                // context key from them.
                this.feature = feature;
                this.code = code;
                this.version = version;
            }

            /// <summary>
            /// 特性名。
            /// </summary>
            public string Feature {
                get {
                    return this.feature;
                }
            }

            /// <summary>
            /// 制品编码。
            /// </summary>
            public string Code {
                get {
                    return this.code;
                }
            }

            /// <summary>
            /// 版本。
            /// </summary>
            public Version Version {
                get {
                    return this.version;
                }
            }

            /// <summary>
            /// 获取包含显示名、版本、区域性和公钥标记的合格类型名。
            /// </summary>
            public override string AssemblyQualifiedName {
                get {
                    // Delegates to GetFullName, so code and feature are upper-cased in the key
                    // while Code and Feature return them unchanged.
                    return LicenseValidator.GetFullName(this.feature, this.code, this.version);
                }
            }
        }
    }
    /// <summary>
    /// 许可日志记录类
    /// </summary>
    internal static class LicenseLogger {
        /// <summary>
        /// 日志文件夹
        /// </summary>
        internal static string logFolder;

        /// <summary>
        /// 是否输出日志
        /// </summary>
        /// <returns></returns>
        internal static bool IsLogEnabled() {
            // The folder is resolved on first use. An empty string is cached and never resolved
            // again, while a null result is retried on every call.
            if (logFolder == null) {
                logFolder = LicenseStorage.GetLogFolder();
            }

            return !string.IsNullOrEmpty(logFolder);
        }

        /// <summary>
        /// 记录开发时许可日志
        /// </summary>
        /// <param name="feature"></param>
        /// <param name="product"></param>
        /// <param name="installed"></param>
        internal static void LogProductInfo(string feature, LicensedProduct product, InstalledProduct installed) {
            // Only the cached field is checked, so logging stays off unless IsLogEnabled ran first
            // and found a folder.
            if (string.IsNullOrEmpty(logFolder)) {
                return;
            }

            // The file name is the local time from two-digit year down to ten-thousandths of a
            // second. CreateText overwrites a file with the same name.
            using (var writer = File.CreateText(Path.Combine(logFolder, string.Format("{0:yyMMddHHmmssffff}.log", DateTime.Now)))) {
                writer.WriteLine(string.Format("Machine: {0}", Environment.MachineName));
                writer.WriteLine(string.Format("Product: {0}, {1}, {2}", product.Code, product.Guid, product.Version));
                writer.WriteLine(string.Format("Feature: {0}", feature));

                if (installed != null) {
                    writer.WriteLine("Data:");
                    // The installed product's data is written as is; each license's native data
                    // below is written as Base64, with null written as empty.
                    writer.WriteLine(installed.Data.NativeData);
                    foreach (var o in installed.Licenses) {
                        writer.WriteLine(string.Format("{0}, State={1}, Trial={2}, Expired={3}, Native={4}", o.DisplayName, o.State, o.Trial, o.ExpiredDate, LicenseHelper.ToBase64(o.NativeData ?? string.Empty)));
                    }
                }
            }
        }
        /// <summary>
        /// 记录运行时许可日志
        /// </summary>
        /// <param name="product"></param>
        /// <param name="feature"></param>
        /// <param name="list"></param>
        internal static void LogLicenseInfo(string product, string feature, List<LicenseInfo> list) {
            if (string.IsNullOrEmpty(logFolder)) {
                return;
            }

            using (var writer = File.CreateText(Path.Combine(logFolder, string.Format("{0:yyMMddHHmmssffff}.log", DateTime.Now)))) {
                // Written once per runtime cache fill, because GetLicensesFromRuntime logs only
                // when the list is first built.
                writer.WriteLine(string.Format("Product: {0}, {1}", product, feature));
                writer.WriteLine(string.Format("Entry Assembly: {0}", GetSimpleName(Assembly.GetEntryAssembly())));
                // GetCallingAssembly here gives the assembly that called LogLicenseInfo.
                writer.WriteLine(string.Format("Calling Assembly: {0}", GetSimpleName(Assembly.GetCallingAssembly())));
                writer.WriteLine(string.Format("Executing Assembly: {0}", GetSimpleName(Assembly.GetExecutingAssembly())));
                // Lines of 80 dashes separate the sections.
                writer.WriteLine(new string('-', 80));

                writer.WriteLine(string.Format("Loaded Licenses"));
                foreach (var o in list) {
                    writer.WriteLine(string.Format("{0}, State={1}, Trial={2}, Expired={3}, Native={4}", o.DisplayName, o.State, o.Trial, o.ExpiredDate, LicenseHelper.ToBase64(o.NativeData ?? string.Empty)));
                }

                writer.WriteLine(new string('-', 80));
                // Records the call stack that led to this log.
                DumpStackFrameInfo(writer);

                writer.WriteLine(new string('-', 80));
                // Every assembly loaded in the current domain is dumped, dynamic ones included
                // with a marker.
                foreach (var o in AppDomain.CurrentDomain.GetAssemblies()) {
                    DumpAssemblyResource(writer, o);
                }
            }
        }

        /// <summary>
        /// 获取堆栈信息
        /// </summary>
        /// <param name="writer"></param>
        private static void DumpStackFrameInfo(StreamWriter writer) {
            try {
                // Skips the seven innermost frames; each remaining frame is written Base32-encoded
                // through Base32Codec.
                var frames = new StackTrace(7).GetFrames();
                for (var i = 0; i < frames.Length; i++) {
                    var method = frames[i].GetMethod();
                    if (method != null) {
                        writer.WriteLine(Base32Codec.TextToBase32(string.Format("  at {0}.{1}", method.DeclaringType?.FullName, method.Name)));
                    } else {
                        writer.WriteLine(Base32Codec.TextToBase32("  at ?"));
                    }
                }
            } catch (Exception ex) {
                // Errors are written into the log instead of being thrown, so a failed dump does
                // not lose the rest of the file.
                writer.WriteLine("- Exception:" + ex.GetType()?.ToString());
                writer.WriteLine(ex.Message);
                writer.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// 获取程序信息
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="assembly"></param>
        private static void DumpAssemblyResource(StreamWriter writer, Assembly assembly) {
            try {
                // Dynamic assemblies get a marker line only; their modules and resources are not
                // listed.
                writer.WriteLine("- " + assembly.GetName()?.ToString());
                if (assembly.IsDynamic) {
                    writer.WriteLine("  - [Dynamic]");
                    return;
                }

                writer.WriteLine("  - Modules");
                foreach (var m in assembly.Modules) {
                    writer.WriteLine(string.Format("    - {0}({1})", m.Name, m.ScopeName));
                }

                writer.WriteLine("  - Resources");
                var names = assembly.GetManifestResourceNames();
                for (var i = 0; i < names.Length; i++) {
                    var name = names[i];
                    // Only resources ending in ".sa3licx", ".gclicx" or ".licenses" are dumped,
                    // with their bytes as Base64.
                    if (name.EndsWith(".sa3licx", StringComparison.OrdinalIgnoreCase)
                        || name.EndsWith(".gclicx", StringComparison.OrdinalIgnoreCase)
                        || name.EndsWith(".licenses", StringComparison.OrdinalIgnoreCase)) {
                        writer.WriteLine(string.Format("    - {0}= {1}", name, ReadStringFromAssembly(assembly, name)));
                    }
                }
            } catch (Exception ex) {
                // As with the stack dump, a failure for one assembly is logged and the loop moves
                // on.
                writer.WriteLine("- Exception:" + ex.GetType()?.ToString());
                writer.WriteLine(ex.Message);
                writer.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// 输出程序集的名字
        /// </summary>
        /// <param name="asm"></param>
        /// <returns></returns>
        private static string GetSimpleName(Assembly asm) {
            // Returns "[null]" for a null assembly and "[exception]" when GetName throws.
            if (asm == null) {
                return "[null]";
            }

            try {
                return asm.GetName().ToString();
            } catch {
                return "[exception]";
            }
        }

        /// <summary>
        /// 读取程序集资源并以Base64形式返回
        /// </summary>
        /// <param name="asm"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private static string ReadStringFromAssembly(Assembly asm, string name) {
            // A missing resource is written as "[null]".
            var stream = asm.GetManifestResourceStream(name);
            if (stream == null) {
                return "[null]";
            }

            using (var reader = new BinaryReader(stream)) {
                // Reads the whole stream in one call, sized by its Length cast to int; disposing
                // the reader also closes the stream.
                return Convert.ToBase64String(reader.ReadBytes((int)stream.Length));
            }
        }
    }
}
