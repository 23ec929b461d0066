/*
 * Finds, decodes and caches design-time and run-time license validators for a product type, and
 * supplies an RSA public-key helper for checking signatures. Design-time data comes from a license
 * file and a data file in a per-product folder under a GrapeCity application-data directory.
 * Run-time licenses are looked up first in the current LicenseContext, then in embedded resources
 * ending in .gclicx across loaded assemblies, and otherwise fall back to an empty validator. An
 * embedded entry must name a target that matches the entry assembly and the assembly carrying it,
 * by public key token or file name. Licenses found in other libraries pass only when the product
 * allows it or the license lists a plugin feature. WriteLicenseContext saves the design-time key
 * into a LicenseContext in the GUID-keyed form that ReadLicenseContext parses.
 */
namespace GrapeCity.ActiveReports.Internal
{
    /// <summary>
    /// The internal license center.
    /// </summary>
    internal static class LicenseCache<TProduct> where TProduct : LicenseProduct, new()
    {
        /// <summary>
        /// Gets the design time license.
        /// </summary>
        [System.ThreadStaticAttribute]
        static LicenseValidator<TProduct> _designTimeLicense;

        /// <summary>
        /// Both caches are thread-static and the class is generic, so each thread keeps its own
        /// pair per TProduct, and the lookups run again on every new thread that reads the
        /// properties.
        /// </summary>
        [System.ThreadStaticAttribute]
        static LicenseValidator<TProduct> _runTimeLicense;

        /// <summary>
        /// Gets the design time license.
        /// </summary>
        /// <value>
        /// The design time license.
        /// </value>
        public static LicenseValidator<TProduct> DesignTimeLicense
        {
            get
            {
                // The lookup is lazy and never fails to a null result, because
                // GetDesignTimeLicenseNative always builds a validator, with null data when no
                // files exist.
                if (LicenseCache<TProduct>._designTimeLicense == null)
                {
                    // A fresh TProduct is created only to reach its Guid; the new() constraint
                    // makes this possible.
                    LicenseCache<TProduct>._designTimeLicense = LicenseCache<TProduct>.GetDesignTimeLicenseNative(new TProduct());
                }
                return LicenseCache<TProduct>._designTimeLicense;
            }
        }

        /// <summary>
        /// Gets the run time license.
        /// </summary>
        /// <value>
        /// The run time license.
        /// </value>
        public static LicenseValidator<TProduct> RunTimeLicense
        {
            get
            {
                // Only the first read on a thread runs the search below; every later read returns
                // the cached validator, even an empty fallback one.
                if (LicenseCache<TProduct>._runTimeLicense == null)
                {
                    LicenseValidator<TProduct> value = null;
                    try
                    {
                        // The current context is saved, cleared, read back and then restored, so
                        // the key is read from whatever LicenseManager reports once the context is
                        // reset rather than from the caller's context.
                        System.ComponentModel.LicenseContext currentContext = System.ComponentModel.LicenseManager.CurrentContext;
                        System.ComponentModel.LicenseManager.CurrentContext = null;
                        value = LicenseCache<TProduct>.ReadLicenseContext(System.ComponentModel.LicenseManager.CurrentContext);
                        System.ComponentModel.LicenseManager.CurrentContext = currentContext;
                    }
                    catch { }
                    // The embedded-resource search runs only when the context held no usable key,
                    // for example when the saved string lacked exactly three ';'-separated parts.
                    if (value == null)
                    {
                        value = LicenseCache<TProduct>.GetRunTimeLicenseNative(new TProduct());
                    }
                    // The final fallback carries no license data and a MinValue timestamp, which
                    // keeps the cached value non-null so the search is not repeated on this
                    // thread.
                    if (value == null)
                    {
                        value = new LicenseValidator<TProduct>(null, true, System.DateTime.MinValue);
                    }
                    try
                    {
                        // Logging is best-effort: the folder is resolved once into
                        // LicenseLog.GCFolder, and any exception from resolving or writing is
                        // swallowed so the license result is still cached.
                        if (LicenseLog.GCFolder == null)
                        {
                            LicenseLog.GCFolder = LicenseCache<TProduct>.GetGrapeCityFolder();
                        }

                        if (LicenseLog.IsEnabled())
                        {
                            LicenseLog.Write(new TProduct());
                        }
                    }
                    catch { }
                    LicenseCache<TProduct>._runTimeLicense = value;
                }
                return LicenseCache<TProduct>._runTimeLicense;
            }
        }

        /// <summary>
        /// Builds the GrapeCity folder path: CommonApplicationData on Windows, LocalApplicationData
        /// when the OS platform is reported as non-Windows.
        /// </summary>
        internal static string GetGrapeCityFolder()
        {
            bool isWindows = true;
            var platformId = System.Environment.OSVersion.Platform;
            // Any of three platform values, MacOSX, Unix or the raw value 128, counts as
            // non-Windows.
            if (platformId == System.PlatformID.MacOSX ||
                platformId == System.PlatformID.Unix ||
                (int)platformId == 128)
            {
                isWindows = false;
            }
            return System.IO.Path.Combine(
                    System.Environment.GetFolderPath(isWindows
                        ? System.Environment.SpecialFolder.CommonApplicationData
                        : System.Environment.SpecialFolder.LocalApplicationData), "GrapeCity");
        }

        /// <summary>
        /// Reads the design-time license text and the product data text, trims each, and builds a
        /// validator flagged as not run-time; a missing or empty file leaves that part null.
        /// </summary>
        private static LicenseValidator<TProduct> GetDesignTimeLicenseNative(TProduct product)
        {
            string licenseData = null;
            string productData = null;

            string gcFolder = LicenseCache<TProduct>.GetGrapeCityFolder();

            // Path.Combine adds ".license" as its own path segment, so the file read is one named
            // ".license" inside a folder named after the product GUID.
            string licenseFile = System.IO.Path.Combine(gcFolder, product.Guid.ToString(), ".license");
            if (System.IO.File.Exists(licenseFile))
            {
                licenseData = System.IO.File.ReadAllText(licenseFile);
                if (!string.IsNullOrEmpty(licenseData))
                {
                    licenseData = licenseData.Trim();
                }
            }

            // The data file follows the same layout, a file named ".data" inside the same GUID
            // folder.
            string dataFile = System.IO.Path.Combine(gcFolder, product.Guid.ToString(), ".data");
            if (System.IO.File.Exists(dataFile))
            {
                productData = System.IO.File.ReadAllText(dataFile);
                if (!string.IsNullOrEmpty(productData))
                {
                    productData = productData.Trim();
                }
            }

            // A missing or unparsable data file yields DateTime.MinValue here.
            var timestamp = LicenseCache<TProduct>.ParseProductData(product.Guid, productData);

            return new LicenseValidator<TProduct>(licenseData, false, timestamp);
        }

        /// <summary>
        /// Recovers a DateTime stored in the data file as a GUID string, by XOR-ing it byte by byte
        /// with the product GUID; empty input or any parse failure gives DateTime.MinValue.
        /// </summary>
        private static System.DateTime ParseProductData(System.Guid productGuid, string productData)
        {
            if (string.IsNullOrEmpty(productData))
            {
                return System.DateTime.MinValue;
            }

            System.DateTime timestamp = System.DateTime.MinValue;
            try
            {
                System.Guid guidTimestamp = System.Guid.Parse(productData);
                byte[] productBytes = productGuid.ToByteArray();
                byte[] timestampBytes = guidTimestamp.ToByteArray();

                long value = 0;
                // Each of the 8 bytes of the 64-bit value uses one pair of GUID bytes, 2i and
                // 2i+1, so all 16 GUID bytes are consumed.
                for (int i = 0; i < sizeof(long); ++i)
                {
                    long singleByte = 0xff;
                    // The two XOR results of a pair must agree for the byte to be taken; if they
                    // differ the byte becomes 0xff. For example, product bytes 0x10,0x20 with data
                    // bytes 0x13,0x23 both XOR to 0x03, so byte i is 0x03.
                    if ((productBytes[i * 2] ^ timestampBytes[i * 2]) ==
                        (productBytes[i * 2 + 1] ^ timestampBytes[i * 2 + 1]))
                    {
                        singleByte = (byte)(productBytes[i * 2] ^ timestampBytes[i * 2]);
                    }
                    // Bytes are packed little-endian: byte i lands at bits 8i to 8i+7.
                    value |= (singleByte & 0xff) << (8 * i);
                }
                // FromBinary reads the packed value as the Kind-plus-ticks form written by
                // DateTime.ToBinary, the same form WriteLicenseContext stores.
                timestamp = System.DateTime.FromBinary(value);
            }
            catch { }
            return timestamp;
        }

        /// <summary>
        /// Saves "todayBinary;designTimeKey" into the context under the product GUID; nothing is
        /// saved when the design-time license has no native data.
        /// </summary>
        public static void WriteLicenseContext(System.ComponentModel.LicenseContext context)
        {
            string licenseKey = LicenseCache<TProduct>.DesignTimeLicense.NativeData;
            if (string.IsNullOrEmpty(licenseKey))
            {
                return;
            }
            var personal = new System.Collections.Generic.List<string>();
            // Today's date is stored via ToBinary with invariant culture so ReadLicenseContext can
            // parse it back with long.Parse and FromBinary.
            personal.Add(System.DateTime.Today.ToBinary().ToString(System.Globalization.CultureInfo.InvariantCulture));
            personal.Add(licenseKey);
            // ReadLicenseContext accepts only exactly three ';' parts, so a saved key reads back
            // only when the design-time key itself holds exactly one ';'.
            string encodedKey = string.Join(";", personal);
            context.SetSavedLicenseKey(new LicenseCache<TProduct>.LicenseKeyType(), encodedKey);
        }

        /// <summary>
        /// Returns a validator built from a key saved in the context, or null when no key is found,
        /// the key has the wrong shape, or a key found in another library is not allowed.
        /// </summary>
        private static LicenseValidator<TProduct> ReadLicenseContext(System.ComponentModel.LicenseContext context)
        {
            bool byPackage = false;
            var delegator = new LicenseKeyType();
            // The delegator reports the product GUID as its assembly-qualified name, so the saved
            // key is looked up under that GUID; the first try passes no assembly.
            string licenseKey = context.GetSavedLicenseKey(delegator, null);
            if (string.IsNullOrEmpty(licenseKey))
            {
                // Falls back to searching each loaded non-dynamic assembly and stops at the first
                // one holding a key.
                System.Reflection.Assembly entryAssembly = System.Reflection.Assembly.GetEntryAssembly();
                foreach (var assembly in System.AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (assembly.IsDynamic)
                    {
                        continue;
                    }
                    licenseKey = context.GetSavedLicenseKey(delegator, assembly);
                    if (!string.IsNullOrEmpty(licenseKey))
                    {
                        // A key from an assembly sharing the entry assembly's public key token
                        // counts as the application's own; any other holder, including all holders
                        // when there is no signed entry assembly, marks the key as coming from a
                        // package.
                        if (LicenseCache<TProduct>.HasSamePublicKeyToken(assembly, entryAssembly))
                        {
                            break;
                        }
                        byPackage = true;
                        break;
                    }
                }
            }
            if (string.IsNullOrEmpty(licenseKey))
            {
                return null;
            }
            // The expected shape is "timestamp;part1;part2"; the two trailing parts are rejoined
            // as the license data.
            var keyData = licenseKey.Split(';');
            if (keyData.Length != 3)
            {
                return null;
            }
            // long.Parse throws on a non-numeric timestamp; RunTimeLicense catches that and moves
            // on to the resource search.
            var timestamp = System.DateTime.FromBinary(long.Parse(keyData[0], System.Globalization.CultureInfo.InvariantCulture));
            var license = new LicenseValidator<TProduct>(keyData[1] + ";" + keyData[2], true, timestamp);
            // A package key is kept only if the product allows licenses in libraries or the
            // license features include the "[plugin-lic]" marker; otherwise it is dropped.
            if (byPackage)
            {
                if (new TProduct().AllowLicenseInLibrary)
                {
                    return license;
                }
                var features = license.Features;
                if (!string.IsNullOrEmpty(features) && features.Contains("[plugin-lic]"))
                {
                    return license;
                }
                return null;
            }
            return license;
        }

        /// <summary>
        /// Searches embedded licenses in priority order and returns the first match, or null.
        /// </summary>
        private static LicenseValidator<TProduct> GetRunTimeLicenseNative(TProduct product)
        {
            // With an entry assembly the order is: its own resources checked without an entry
            // prefix, then all assemblies checked against the entry, then all assemblies without
            // the entry but limited to library-allowed or plugin licenses. Without one, all
            // assemblies are searched unrestricted.
            System.Reflection.Assembly entry = System.Reflection.Assembly.GetEntryAssembly();
            if (entry != null)
            {
                // Find license in entry assembly
                LicenseValidator<TProduct> license = LicenseCache<TProduct>.GetRunTimeLicenseNativeCore(product, entry, null);
                if (license != null)
                {
                    return license;
                }

                // Find license in domain assemblies
                license = LicenseCache<TProduct>.GetRunTimeLicenseNativeFromDomain(product, entry);
                if (license != null)
                {
                    return license;
                }

                // Find plugin license
                license = LicenseCache<TProduct>.GetRunTimeLicenseNativeFromDomain(product, null);
                if (license != null)
                {
                    if (product.AllowLicenseInLibrary)
                    {
                        return license;
                    }
                    var features = license.Features;
                    if (!string.IsNullOrEmpty(features) && features.Contains("[plugin-lic]"))
                    {
                        return license;
                    }
                    return null;
                }
            }
            else
            {
                // Find license in domain assemblies
                LicenseValidator<TProduct> license = LicenseCache<TProduct>.GetRunTimeLicenseNativeFromDomain(product, null);
                if (license != null)
                {
                    return license;
                }
            }
            return null;
        }

        /// <summary>
        /// Walks loaded assemblies in AppDomain order and returns the first that yields a license;
        /// entry is passed through to target-name checks and may be null.
        /// </summary>
        private static LicenseValidator<TProduct> GetRunTimeLicenseNativeFromDomain(TProduct product, System.Reflection.Assembly entry)
        {
            foreach (var assembly in System.AppDomain.CurrentDomain.GetAssemblies())
            {
                LicenseValidator<TProduct> license = LicenseCache<TProduct>.GetRunTimeLicenseNativeCore(product, assembly, entry);
                if (license != null)
                {
                    return license;
                }
            }
            return null;
        }

        /// <summary>
        /// Dynamic assemblies are skipped since they carry no manifest resources to read.
        /// </summary>
        private static LicenseValidator<TProduct> GetRunTimeLicenseNativeCore(TProduct product, System.Reflection.Assembly assembly, System.Reflection.Assembly entry)
        {
            LicenseValidator<TProduct> license = null;
            if (assembly.IsDynamic)
            {
                return license;
            }

            // Find resource in manifest
            foreach (string resourceName in assembly.GetManifestResourceNames())
            {
                // Only resources whose name ends in .gclicx, in any case, are read; a failure
                // reading one is swallowed and the next is tried.
                if (resourceName.EndsWith(".gclicx", System.StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        var resourceStream = assembly.GetManifestResourceStream(resourceName);
                        license = LicenseCache<TProduct>.GetRunTimeLicenseNativeFromStream(product, assembly, entry, resourceStream);
                    }
                    catch { }

                    if (license != null)
                    {
                        break;
                    }
                }
            }
            return license;
        }

        /// <summary>
        /// Reads the whole resource as lines and parses the first line that starts with the product
        /// GUID; the reader closes the stream when done.
        /// </summary>
        private static LicenseValidator<TProduct> GetRunTimeLicenseNativeFromStream(TProduct product, System.Reflection.Assembly assembly, System.Reflection.Assembly entry, System.IO.Stream stream)
        {
            var lines = new System.Collections.Generic.List<string>();
            using (var reader = new System.IO.StreamReader(stream))
            {
                while (!reader.EndOfStream)
                {
                    lines.Add(reader.ReadLine());
                }
            }

            // Guid.ToString gives the hyphenated 36-character form, matched case-insensitively
            // against each line start.
            var guid = product.Guid.ToString();
            string nativeData = null;
            foreach (var line in lines)
            {
                if (!string.IsNullOrEmpty(line) && line.StartsWith(guid, System.StringComparison.OrdinalIgnoreCase))
                {
                    nativeData = line;
                    break;
                }
            }

            if (!string.IsNullOrEmpty(nativeData))
            {
                return LicenseCache<TProduct>.ParseNativeLicenseData(assembly, entry, nativeData);
            }

            return null;
        }

        /// <summary>
        /// Splits a resource line into five ';' fields: GUID, binary timestamp, Base64 UTF-8 target
        /// name, and two license parts rejoined with ';'. Any other field count returns null.
        /// </summary>
        private static LicenseValidator<TProduct> ParseNativeLicenseData(System.Reflection.Assembly assembly, System.Reflection.Assembly entry, string nativeData)
        {
            var personal = nativeData.Split(';');
            if (personal.Length != 5)
            {
                return null;
            }

            // long.Parse and FromBase64String throw on bad fields; GetRunTimeLicenseNativeCore
            // catches this and tries the next resource.
            var timestamp = System.DateTime.FromBinary(long.Parse(personal[1], System.Globalization.CultureInfo.InvariantCulture));
            var targetName = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(personal[2]));
            var licenseData = personal[3] + ";" + personal[4];

            // First accepts a target naming the entry (by token or name prefix) followed by this
            // assembly.
            if (LicenseCache<TProduct>.VerifyTargetName(assembly, entry, targetName))
            {
                return new LicenseValidator<TProduct>(licenseData, true, timestamp);
            }
            // Otherwise accepts a target naming only this assembly, provided it shares a non-empty
            // public key token with the entry.
            if (entry != null &&
                LicenseCache<TProduct>.VerifyTargetName(assembly, null, targetName) &&
                LicenseCache<TProduct>.HasSamePublicKeyToken(assembly, entry))
            {
                return new LicenseValidator<TProduct>(licenseData, true, timestamp);
            }
            return null;
        }

        /// <summary>
        /// With an entry, the target must begin with "&lt;entry token&gt;." or "&lt;entry
        /// name&gt;." and that prefix is stripped. For example, entry "MyApp" and target
        /// "MyApp.Reports.dll" leave "Reports.dll", which must then match this assembly by token or
        /// file name.
        /// </summary>
        private static bool VerifyTargetName(System.Reflection.Assembly assembly, System.Reflection.Assembly entry, string targetName)
        {
            if (entry != null)
            {
                bool matched = false;
                var tokenName = LicenseCache<TProduct>.GetAssemblyPublicKeyToken(entry);
                if (!string.IsNullOrEmpty(tokenName))
                {
                    matched = LicenseCache<TProduct>.RemoveTargetPrefix(ref targetName, tokenName);
                }
                if (!matched)
                {
                    var entryName = entry.GetName().Name;
                    if (!string.IsNullOrEmpty(entryName))
                    {
                        matched = LicenseCache<TProduct>.RemoveTargetPrefix(ref targetName, entryName);
                    }
                }
                // The license is not for this entry.
                if (!matched)
                {
                    return false;
                }
            }

            // A remainder equal to the assembly's hex public key token, in any case, matches at
            // once.
            var assemblyToken = LicenseCache<TProduct>.GetAssemblyPublicKeyToken(assembly);
            if (!string.IsNullOrEmpty(assemblyToken) &&
                targetName.Equals(assemblyToken, System.StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            // Otherwise the remainder is compared with file and module names.
            return LicenseCache<TProduct>.VerifyTargetNameByFileName(assembly, targetName);
        }

        /// <summary>
        /// Compares the target, minus any .exe or .dll suffix, with the entry process file name
        /// (only for the entry assembly with an empty CodeBase) and then with each loaded module
        /// name.
        /// </summary>
        private static bool VerifyTargetNameByFileName(System.Reflection.Assembly assembly, string targetName)
        {
            // remove .exe or .dll
            targetName = LicenseCache<TProduct>.RemoveFileSuffix(targetName);

            if (string.IsNullOrEmpty(assembly.GetName().CodeBase))
            {
                // Entry point
                if (assembly == System.Reflection.Assembly.GetEntryAssembly())
                {
                    // Element 0 of the command-line arguments is taken as the program path and
                    // reduced to its file name, so "C:\apps\MyApp.exe" becomes "MyApp".
                    string entry = System.Environment.GetCommandLineArgs()[0];
                    string fileName = new System.IO.FileInfo(entry).Name;
                    string assemblyName = LicenseCache<TProduct>.RemoveFileSuffix(fileName);

                    if (string.Compare(assemblyName, targetName, System.StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return true;
                    }
                }
            }

            // Module names also lose .exe or .dll before the case-insensitive compare, so
            // "Reports.dll" matches target "Reports".
            foreach (var module in assembly.GetLoadedModules())
            {
                string moduleName = LicenseCache<TProduct>.RemoveFileSuffix(module.Name);
                if (moduleName.StartsWith("<")
                    && moduleName.EndsWith(">"))
                {
                    // in netcore, can not get assembly name from GetLoadedModules,
                    // use scope name instead
                    moduleName = LicenseCache<TProduct>.RemoveFileSuffix(module.ScopeName);
                }

                if (string.Compare(moduleName, targetName, System.StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the token as uppercase hex with no separators, or an empty string when the
        /// assembly is unsigned, null, or GetName fails.
        /// </summary>
        private static string GetAssemblyPublicKeyToken(System.Reflection.Assembly assembly)
        {
            try
            {
                byte[] token = assembly.GetName().GetPublicKeyToken();
                if (token != null && token.Length > 0)
                {
                    // For example, bytes 0x0A,0xFF give "0A-FF" from BitConverter and "0AFF" after
                    // the dashes are removed.
                    return System.BitConverter.ToString(token).Replace("-", string.Empty);
                }
            }
            catch { }
            return string.Empty;
        }

        /// <summary>
        /// True only when a has a token and b's token equals it ignoring case, so two unsigned
        /// assemblies never count as matching.
        /// </summary>
        private static bool HasSamePublicKeyToken(System.Reflection.Assembly a, System.Reflection.Assembly b)
        {
            var tokenA = LicenseCache<TProduct>.GetAssemblyPublicKeyToken(a);
            if (!string.IsNullOrEmpty(tokenA))
            {
                var tokenB = LicenseCache<TProduct>.GetAssemblyPublicKeyToken(b);
                if (string.Compare(tokenA, tokenB, System.StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Strips "prefix." from the start of target when present; an empty prefix counts as
        /// matched and leaves target unchanged.
        /// </summary>
        private static bool RemoveTargetPrefix(ref string target, string prefix)
        {
            if (string.IsNullOrEmpty(prefix))
            {
                return true;
            }
            // The dot is required, so prefix "MyApp" does not match target "MyAppX.dll".
            string tp = prefix + ".";
            if (target.StartsWith(tp, System.StringComparison.OrdinalIgnoreCase))
            {
                target = target.Substring(tp.Length);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Drops a trailing .exe or .dll in any case; other names come back unchanged.
        /// </summary>
        private static string RemoveFileSuffix(string assembly)
        {
            if (assembly.EndsWith(".exe", System.StringComparison.OrdinalIgnoreCase)
                || assembly.EndsWith(".dll", System.StringComparison.OrdinalIgnoreCase))
            {
                assembly = assembly.Substring(0, assembly.Length - 4);
            }

            return assembly;
        }

        private class LicenseKeyType : System.Reflection.TypeDelegator
        {
            public LicenseKeyType()
                : base(typeof(TProduct))
            {

            }

            /// <summary>
            /// Gets the assembly qualified name of the class.
            /// </summary>
            /// <value>
            /// The assembly qualified name.
            /// </value>
            public override string AssemblyQualifiedName
            {
                get
                {
                    return new TProduct().Guid.ToString();
                }
            }
        }
    }
}

namespace GrapeCity.ActiveReports.Internal
{
    using RsaPublicKey = GrapeCity.ActiveReports.Web.Viewer.Internal.RsaPublicKey;
    /// <summary>
    /// Holds an RSA public key as BigInteger modulus and exponent, does raw public-key
    /// exponentiation, and checks signatures. ImportParameters must run first: until then n is zero
    /// and ModPow throws DivideByZeroException.
    /// </summary>
    internal class RsaVerifier
    {
        #region ◇ 首 · 字段/属性

        /// <summary>
        /// 基于 RSA 算法的公钥加密/签名验证支持
        /// 密钥长度：1024 位
        /// </summary>
        public const int KeySize = 1024;

        /// <summary>
        /// Modulus and public exponent, both stored as non-negative values converted from
        /// big-endian bytes.
        /// </summary>
        private System.Numerics.BigInteger n;
        private System.Numerics.BigInteger e;

        #endregion


        #region ◇ 尾 · 构造方法

        /// <summary>
        /// Initializes a new instance of the <see cref="RsaVerifier" /> class.
        /// </summary>
        public RsaVerifier()
        {
        }

        #endregion


        #region ● 加密

        /// <summary>
        /// 加密(公钥加密)
        /// </summary>
        /// <param name="buffer">需加密的数据</param>
        /// <returns>加密后的数据</returns>
        public byte[] EncryptValue(byte[] buffer)
        {
            // Raw RSA with no padding scheme: the input is read as an unsigned big-endian number m
            // and the result is m^e mod n.
            var encrypted = System.Numerics.BigInteger.ModPow(new System.Numerics.BigInteger(ToUnsignedBigEndian(buffer)), this.e, n);
            // 128 bytes is the 1024-bit KeySize divided by 8.
            return this.GetPaddedValue(encrypted, 128);
        }

        /// <summary>
        /// 使用指定的RSA参数导入公钥信息
        /// </summary>
        /// <param name="parameters"></param>
        public void ImportParameters(RsaPublicKey parameters)
        {
            // Both key parts arrive as unsigned big-endian byte arrays and are converted so
            // BigInteger never sees them as negative.
            this.e = new System.Numerics.BigInteger(ToUnsignedBigEndian(parameters.Exponent));
            this.n = new System.Numerics.BigInteger(ToUnsignedBigEndian(parameters.Modulus));
        }

        /// <summary>
        /// Gets the padded value.
        /// </summary>
        /// <param name="value">The value to pad.</param>
        /// <param name="size">The final size (e.g. key length) in bytes.</param>
        /// <returns>The value with the correct padding.</returns>
        private byte[] GetPaddedValue(System.Numerics.BigInteger value, int size)
        {
            // ToByteArray is little-endian two's complement, so it is reversed to get big-endian
            // order.
            byte[] buffer = value.ToByteArray();

            System.Array.Reverse(buffer);
            // A result already at least size bytes long is returned as is; a leading zero sign
            // byte can make it size + 1 bytes.
            if (buffer.Length >= size)
                return buffer;

            // must be padded (we also want to keep the sign in mind)
            byte[] overflow = new byte[size];
            // Shorter results are right-aligned with leading zeros, so a 126-byte value is copied
            // to offset 2 of the 128-byte array.
            System.Buffer.BlockCopy(buffer, 0, overflow, (size - buffer.Length), buffer.Length);

            // The temporary copy is zeroed after use; the padded array is what the caller
            // receives.
            System.Array.Clear(buffer, 0, buffer.Length);
            return overflow;
        }

        #endregion

        #region ● 加密验证

        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="buffer">原文</param>
        /// <param name="signedBuffer">签名结果</param>
        /// <returns>验证成功则返回True，否则返回False</returns>
        public bool VerifyData(byte[] buffer, byte[] signedBuffer)
        {
            // The input is hashed first, and the digest is checked against the signature by the
            // PKCS #1 v1.5 routine, which receives this verifier for its key operations.
            DigestComputer2 rSAManagedHashFuncAlgorithm = new DigestComputer2();
            byte[] hashBuffer = rSAManagedHashFuncAlgorithm.ComputeHash(buffer);
            return Pkcs1Verifier3.Verify_v15(this, hashBuffer, signedBuffer);
        }

        #endregion

        /// <summary>
        /// Converts an unsigned big-endian array to the little-endian form BigInteger reads, with a
        /// zero high byte added; null or empty input is returned unchanged.
        /// </summary>
        private byte[] ToUnsignedBigEndian(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0) return bytes;
            // The extra zero byte ends up as the most significant byte after reversal, so {0x80}
            // becomes {0x80,0x00} and reads as 128, not -128.
            var aux = new byte[bytes.Length + 1];
            aux[0] = 0;
            System.Array.Copy(bytes, 0, aux, 1, bytes.Length);
            System.Array.Reverse(aux);
            return aux;
        }
    }
}
