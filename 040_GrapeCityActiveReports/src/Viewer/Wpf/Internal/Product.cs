/*
 * Keeps a cached, sorted list of products found as sub-folders of a local and a global license
 * root. For each product, it loads an XML info file, a data file and the license files.
 * ProductData keeps a map from activation code to a Guid that encodes an install time, with
 * Guid.Empty reserved for the product itself; it round-trips through NativeData text.
 * ReloadProducts and LoadProduct build products through LoadProductCore with one cached
 * InstanceInfo, and each license file is kept only when its name and instance match. InitProduct
 * writes the info file and merges install stamps into the data file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{

    // 产品相关
    internal sealed class Product
    {
        /// <summary>
        /// A path relative to a storage root; it keeps the casing passed in, while code is
        /// upper-cased.
        /// </summary>
        private string folder;
        private string code;

        public Product(string code)
        {
            this.code = code.ToUpperInvariant();
            folder = Path.Combine(LicenseStorage.ProductsFolder, code);
            Info = new ProductInfo();
            Data = new ProductData();
            Licenses = new List<ProductLicense>();
        }

        public string Code { get { return code; } }
        public string Folder { get { return folder; } }
        public ProductInfo Info { get; private set; }
        public ProductData Data { get; private set; }

        public List<ProductLicense> Licenses { get; private set; }

        /// <summary>
        /// Empty when no info file was loaded, because Info exists but its Name is null.
        /// </summary>
        public string Name
        {
            get
            {
                return Info?.Name ?? string.Empty;
            }
        }

    }

    // 产品的基本信息
    internal class ProductInfo
    {
        public Guid Guid { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }

    // 产品状态数据
    internal class ProductData
    {
        /// <summary>
        /// Keys are activation codes, with Guid.Empty standing for the product install; values are
        /// date Guids from CreateDateGuid.
        /// </summary>
        private Dictionary<Guid, Guid> dict = new Dictionary<Guid, Guid>();

        /// <summary>
        /// Reading packs the map into text, and writing replaces the whole map with the parsed
        /// text.
        /// </summary>
        public string NativeData
        {
            get { return Pack(); }
            set { Unpack(value); }
        }

        /// <summary>
        /// Stamps the product install time once; later calls keep the first stamp.
        /// </summary>
        public void InstallProduct()
        {
            if (dict.ContainsKey(Guid.Empty))
            {
                return;
            }
            dict[Guid.Empty] = CreateDateGuid();
        }

        public DateTimeOffset? GetProductInstallDate()
        {
            Guid id;
            if (dict.TryGetValue(Guid.Empty, out id))
            {
                return ReadDateGuid(id);
            }
            return null;
        }

        /// <summary>
        /// Like InstallProduct, an existing stamp for the same activation code is never
        /// overwritten.
        /// </summary>
        public void InstallLicense(Guid activationCode)
        {
            if (dict.ContainsKey(activationCode))
            {
                return;
            }
            dict[activationCode] = CreateDateGuid();
        }

        public DateTimeOffset? GetLicenseInstallDate(Guid activationCode)
        {
            Guid id;
            if (dict.TryGetValue(activationCode, out id))
            {
                return ReadDateGuid(id);
            }
            return null;
        }

        /// <summary>
        /// One "key:value" line per entry, both Guids in "N" format, in dictionary order.
        /// </summary>
        public string Pack()
        {
            using (var writer = new StringWriter())
            {
                foreach (var kvPair in dict)
                {
                    writer.WriteLine(string.Format("{0:N}:{1:N}", kvPair.Key, kvPair.Value));
                }
                return writer.ToString();
            }
        }

        /// <summary>
        /// Null is treated as empty. The map is cleared first, lines that do not parse are skipped,
        /// and a repeated key keeps the later value.
        /// </summary>
        public void Unpack(string value)
        {
            dict.Clear();
            using (var reader = new StringReader(value ?? string.Empty))
            {
                var line = reader.ReadLine();
                while (line != null)
                {
                    line = line.Trim();
                    Guid code, guid;
                    var parts = line.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length >= 2
                        && Guid.TryParseExact(parts[0], "N", out code)
                        && Guid.TryParseExact(parts[1], "N", out guid)
                        )
                    {
                        dict[code] = guid;
                    }
                    line = reader.ReadLine();
                }
            }
        }

        /// <summary>
        /// Hides the current Unix time in a random Guid. The even bytes stay random, and each odd
        /// byte 2i+1 is ~rotl(byte[2i] ^ stamp[i], i). For example, with i=1, byte 0x10 and stamp
        /// byte 0x01: 0x11 rotated left by one is 0x22, and inverting gives 0xDD.
        /// </summary>
        private static Guid CreateDateGuid()
        {
            var guid = Guid.NewGuid();

            var bytes = guid.ToByteArray();

            var stampBytes = BitConverter.GetBytes(DateTimeOffset.UtcNow.ToUnixTimeSeconds());

            for (int i = 0; i < 8; i++)
            {
                var main = bytes[i * 2];
                main ^= stampBytes[i];
                main = (byte)((main << i) | (main >> (8 - i)));
                bytes[i * 2 + 1] = main;
                bytes[i * 2 + 1] ^= 0xff;
            }

            var result = new Guid(bytes);
            return result;
        }

        /// <summary>
        /// Inverts CreateDateGuid byte by byte. For example, 0xDD ^ 0xFF is 0x22, rotating right by
        /// one gives 0x11, and 0x11 ^ 0x10 gives back stamp byte 0x01. A Guid not made by
        /// CreateDateGuid decodes to an arbitrary time or throws if out of range.
        /// </summary>
        private static DateTimeOffset? ReadDateGuid(Guid guid)
        {
            var bytes = guid.ToByteArray();
            var timeBytes = new byte[8];

            for (int i = 0; i < 8; i++)
            {
                var main = bytes[i * 2 + 1];
                main ^= 0xff;
                main = (byte)((main >> i) | (main << (8 - i)));
                timeBytes[i] = (byte)(main ^ bytes[i * 2]);
            }

            var stamp = BitConverter.ToInt64(timeBytes, 0);
            return DateTimeOffset.FromUnixTimeSeconds(stamp);
        }

    }

    /// <summary>
    /// Products is replaced, not cleared, on reload, so a list reference held by a caller keeps the
    /// old contents.
    /// </summary>
    internal static class ProductRegistry
    {
        static ProductRegistry()
        {
            Products = new List<Product>();
        }

        /// <summary>
        /// 当前缓存的产品列表
        /// </summary>
        public static List<Product> Products { get; private set; }

        /// <summary>
        /// 重新加载所有产品信息，例如激活某个产品或创建某个产品后，就应该调用该方法刷新数据
        /// </summary>
        public static void ReloadProducts()
        {
            Products = new List<Product>();
            // Folder names are merged ignoring case, so the same product in the local and global
            // roots loads once.
            var codes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            string productsPathLocal = Path.Combine(LicenseStorage.RootPathLocal, LicenseStorage.ProductsFolder);
            string productsPathGlobal;
            if (Directory.Exists(productsPathLocal))
            {
                var directories = Directory.GetDirectories(productsPathLocal);
                foreach (var folder in directories)
                {
                    codes.Add(Path.GetFileName(folder));
                }
            }

            productsPathGlobal = Path.Combine(LicenseStorage.RootPathGlobal, LicenseStorage.ProductsFolder);

            // The global root is skipped when it resolves to the same path string as the local
            // one.
            if (productsPathGlobal != productsPathLocal && Directory.Exists(productsPathGlobal))
            {
                var directories = Directory.GetDirectories(productsPathGlobal);
                foreach (var folder in directories)
                {
                    codes.Add(Path.GetFileName(folder));
                }
            }


            var instance = CreateInstanceData();

            foreach (var code in codes)
            {
                var product = LoadProductCore(code, instance);
                if (product != null)
                {
                    Products.Add(product);
                }
            }

            // Products that failed to load were dropped above; the rest are ordered by upper-cased
            // code.
            Products.Sort((p1, p2) => string.CompareOrdinal(p1.Code, p2.Code));
        }

        /// <summary>
        /// 根据指定的产品目录，创建新的产品对象。
        /// </summary>
        /// <param name="folder">产品所在的目录。</param>
        /// <returns>产品对象。</returns>
        public static Product LoadProduct(string folder)
        {
            // Only the last path segment is used as the code; the product is rebuilt under the
            // standard products folder.
            var code = Path.GetFileName(folder);
            var instance = CreateInstanceData();
            return LoadProductCore(code, instance);
        }

        private static InstanceInfo instanceData;

        /// <summary>
        /// Built on first call and then reused for the process; the instance id comes from the
        /// instance file, and if that text does not parse, id is left as the default Guid.
        /// </summary>
        public static InstanceInfo CreateInstanceData()
        {
            if (instanceData != null)
            {
                return instanceData;
            }

            Guid.TryParseExact(LicenseStorage.ReadFile(LicenseStorage.ConfigFolder, LicenseStorage.InstanceFile), "N", out Guid id);

            instanceData = new InstanceInfo(Environment.MachineName, id, Environment.UserName, Environment.UserDomainName, Environment.OSVersion.ToString(), "");

            return instanceData;
        }

        /// <summary>
        /// Loading order is info, then data, then licenses; any exception that escapes is written
        /// to the console and gives null, so callers skip the product.
        /// </summary>
        private static Product LoadProductCore(string code, InstanceInfo instance)
        {
            try
            {
                var product = new Product(code);
                LoadProductInfo(product);
                LoadProductData(product);
                LoadProductLicenses(product, instance);
                return product;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// The text is parsed as XML with a root element "Product". Attributes are copied only when
        /// its Code matches the folder code ignoring case. If Guid.Parse throws, Code and Name are
        /// already set and the Guid keeps its default.
        /// </summary>
        private static void LoadProductInfo(Product product)
        {
            var json = LicenseStorage.ReadFile(product.Folder, LicenseStorage.ProductInfoFile);
            if (string.IsNullOrEmpty(json))
            {
                return;
            }

            try
            {
                var elem = XDocument.Parse(json).Element("Product");
                if (elem == null)
                {
                    return;
                }

                var deserializedCode = (elem.Attribute("Code")?.Value ?? string.Empty).Trim();
                var name = (elem.Attribute("Name")?.Value ?? string.Empty).Trim();
                var guid = (elem.Attribute("Guid")?.Value ?? string.Empty).Trim();

                if (string.Compare(deserializedCode, product.Code, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    product.Info.Code = deserializedCode;
                    product.Info.Name = name;
                    product.Info.Guid = Guid.Parse(guid);
                }
            }
            catch { }
        }

        private static void LoadProductData(Product product)
        {
            var text = LicenseStorage.ReadFile(product.Folder, LicenseStorage.ProductDataFile);
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            product.Data.NativeData = text;
        }

        private static void LoadProductLicenses(Product product, InstanceInfo instance)
        {
            // This set is case-sensitive, unlike the folder-name set in ReloadProducts.
            var codes = new HashSet<string>();

            var productPathLocal = Path.Combine(LicenseStorage.RootPathLocal, product.Folder);
            string productPathGlobal;
            if (Directory.Exists(productPathLocal))
            {
                var files = Directory.GetFiles(productPathLocal, ("*" + LicenseStorage.LicenseDataFileSuffix));
                if (files != null && files.Length > 0)
                {
                    foreach (var file in files)
                    {
                        var code = Path.GetFileNameWithoutExtension(file);
                        codes.Add(code);
                    }
                }
            }

            productPathGlobal = Path.Combine(LicenseStorage.RootPathGlobal, product.Folder);

            if (productPathGlobal != productPathLocal && Directory.Exists(productPathGlobal))
            {
                var files = Directory.GetFiles(productPathGlobal, ("*" + LicenseStorage.LicenseDataFileSuffix));
                if (files != null && files.Length > 0)
                {
                    foreach (var file in files)
                    {
                        var code = Path.GetFileNameWithoutExtension(file);
                        codes.Add(code);
                    }
                }
            }

            foreach (var code in codes)
            {
                try
                {
                    var textLic = LicenseStorage.ReadFile(product.Folder, (code + LicenseStorage.LicenseDataFileSuffix));

                    var license = LicenseUnpacker.Unpack(textLic, instance.InstanceID, instance.InstanceName, product.Code);

                    // A license that fails to unpack or validate is still listed, with null data,
                    // so its file remains known to the product.
                    if (license == null || !ValidateLicenseData(code, instance, license))
                    {
                        product.Licenses.Add(new FileLicense(product, code, null, null));
                        continue;
                    }

                    product.Licenses.Add(new FileLicense(product, code, license, textLic));
                }
                catch { }
            }

            // Sorted with ProductLicense.Compare; a file that threw while reading was skipped
            // entirely.
            product.Licenses.Sort(ProductLicense.Compare);

        }

        /// <summary>
        /// The file name must equal the formatted key, using the base key or else the masked serial
        /// key, with each '*' turned into '0'. For example, a masked key "AB**" must sit in file
        /// "AB00" plus the suffix.
        /// </summary>
        private static bool ValidateLicenseData(string filename, InstanceInfo instance, LicenseInfo license)
        {
            var key = ProductLicense.GetBaseKey(license);
            if (string.IsNullOrEmpty(key))
            {
                key = license.MaskedSerialKey;
            }

            SerialKeyHelper.TryFormatSerialKey(ref key, false, true, "");
            key = key.Replace('*', '0');
            if (string.Compare(filename, key, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return false;
            }

            if (!ValidateLicenseInstance(instance, license))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Accepts a license issued to this exact instance id and name. Otherwise it must carry the
        /// built-in instance id, and then either its name is the built-in name, in which case its
        /// SkipInstanceCheck flag decides, or its name is "*" followed by this machine's instance
        /// token.
        /// </summary>
        private static bool ValidateLicenseInstance(InstanceInfo instance, LicenseInfo license)
        {
            // 用户名和机器名相同的云授权，可以无条件使用
            if (license.InstanceId == instance.InstanceID
                && string.Compare(license.InstanceName, instance.InstanceName, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }

            if (license.InstanceId == LicenseUnpacker.BuiltInInstanceData.InstanceID)
            {
                if (string.Compare(license.InstanceName, LicenseUnpacker.BuiltInInstanceData.InstanceName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return license.ActivationParameters.SkipInstanceCheck;
                }

                if (string.Compare(license.InstanceName, string.Format("*{0}", InstanceTokens.GetInstanceToken(instance)), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The info file is always rewritten. Existing data is read before stamping, so earlier
        /// install stamps survive; without that read, WriteFile would replace them with only the
        /// new entries.
        /// </summary>
        public static void InitProduct(Product product, LicenseInfo lic)
        {
            LicenseStorage.WriteFile(product.Folder, LicenseStorage.ProductInfoFile, "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + string.Format("<Product Name=\"{0}\" Code=\"{1}\" Guid=\"{2:N}\" />", product.Info.Name, product.Info.Code, product.Info.Guid));

            if (LicenseStorage.HasFile(product.Folder, LicenseStorage.ProductDataFile))
            {
                product.Data.NativeData = LicenseStorage.ReadFile(product.Folder, LicenseStorage.ProductDataFile);
            }

            product.Data.InstallProduct();

            if (lic != null)
            {
                product.Data.InstallLicense(lic.ActivationCode);
            }

            // NativeData always packs to a string, so the ?? fallback only guards a null result.
            LicenseStorage.WriteFile(product.Folder, LicenseStorage.ProductDataFile, product.Data.NativeData ?? "");
        }
    }
}
