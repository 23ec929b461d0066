/*
 * Finds products as subfolders of the products folder under both a local and a global root. For
 * each one it loads the info XML, the data file and the license files into a Product, and it keeps
 * the results sorted by code. A single InstanceData for this machine and user is built once. That
 * instance is reused for unpacking licenses and for checking which instance they belong to.
 * InitProduct writes the info file and records install times in the data file.
 */
namespace GARRITO
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Linq;

    static class ProductManager
    {
        static ProductManager()
        {
            Products = new List<Product>();
        }

        public static List<Product> Products { get; private set; }

        public static void ReloadProducts()
        {
            // A new list replaces the old one, so references to the previous Products list keep
            // their old contents.
            Products = new List<Product>();
            // Names are compared without regard to case, so a product folder present under both
            // roots is loaded once.
            var hashSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var pl = Path.Combine(FileHelper.RootPathLocal, FileHelper.ProductsFolder);
            if (Directory.Exists(pl))
            {
                foreach (var folder in Directory.GetDirectories(pl))
                {
                    hashSet.Add(Path.GetFileName(folder));
                }
            }
            var pg = Path.Combine(FileHelper.RootPathGlobal, FileHelper.ProductsFolder);
            // The global root is skipped when its path string equals the local one, so the same
            // folders are not scanned twice.
            if (pg != pl)
            {
                if (Directory.Exists(pg))
                {
                    foreach (var folder in Directory.GetDirectories(pg))
                    {
                        hashSet.Add(Path.GetFileName(folder));
                    }
                }
            }
            var instance = CreateInstanceData();
            foreach (var code in hashSet)
            {
                var product = LoadProductCore(code, instance);
                if (product != null)
                {
                    Products.Add(product);
                }
            }
            // Sorts by the upper-cased code with an ordinal comparison.
            Products.Sort((p1, p2) => string.CompareOrdinal(p1.Code, p2.Code));
        }

        public static Product LoadProduct(string folder)
        {
            // Only the last path segment is used, as the product code.
            var code = Path.GetFileName(folder);
            var instance = CreateInstanceData();
            return LoadProductCore(code, instance);
        }

        public static InstanceData CreateInstanceData()
        {
            // The first call reads the instance Guid from the config file. If it does not parse as
            // "N" format, TryParseExact leaves guid as Guid.Empty. The instance name is always
            // empty here, and every later call returns this cached object.
            if (instanceData != null) return instanceData;
            Guid.TryParseExact(FileHelper.ReadFile(FileHelper.ConfigFolder, FileHelper.InstanceFile), "N", out var guid);
            instanceData = new InstanceData(
                Environment.MachineName, guid,
                Environment.UserName,
                Environment.UserDomainName,
                Environment.OSVersion.ToString(),""
                );
            return instanceData;
        }

        private static InstanceData instanceData;

        private static Product LoadProductCore(string code, InstanceData instance)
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
                Console.WriteLine(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// The info XML needs a root element "Product" with Code, Name and Guid attributes. It is
        /// applied only when Code matches the folder code without regard to case. If Guid does not
        /// parse, Code and Name are already set and Guid stays empty, because the exception is
        /// swallowed.
        /// </summary>
        private static void LoadProductInfo(Product product)
        {
            var xml = FileHelper.ReadFile(product.Folder, FileHelper.ProductInfoFile);
            if (string.IsNullOrEmpty(xml))
            {
                return; // nop
            }
            try
            {
                var xroot = XDocument.Parse(xml).Element("Product");
                if (xroot == null)
                {
                    return;
                }
                var code = (xroot.Attribute("Code")?.Value ?? string.Empty).Trim();
                var name = (xroot.Attribute("Name")?.Value ?? string.Empty).Trim();
                var guid = (xroot.Attribute("Guid")?.Value ?? string.Empty).Trim();
                if (string.Compare(code, product.Code, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    product.Info.Code = code;
                    product.Info.Name = name;
                    product.Info.Guid = Guid.Parse(guid);
                }
            }
            catch
            {
            }
        }

        private static void LoadProductData(Product product)
        {
            var value = FileHelper.ReadFile(product.Folder, FileHelper.ProductDataFile);
            if (string.IsNullOrEmpty(value))
            {
                return;// nop
            }
            // Setting NativeData unpacks the text and replaces any install times held in memory.
            product.Data.NativeData = value;
        }

        /// <summary>
        /// License names are file names ending in LicenseDataFileSuffix, with the extension
        /// removed, gathered from both roots. This set compares names case-sensitively, unlike the
        /// product set.
        /// </summary>
        private static void LoadProductLicenses(Product product, InstanceData instance)
        {
            var names = new HashSet<string>();
            var pl = Path.Combine(FileHelper.RootPathLocal, product.Folder);
            if (Directory.Exists(pl))
            {
                var files = Directory.GetFiles(pl, "*" + FileHelper.LicenseDataFileSuffix);
                if (files != null && files.Length > 0)
                {
                    foreach (var file in files)
                    {
                        var name = Path.GetFileNameWithoutExtension(file);
                        names.Add(name);
                    }
                }
            }
            var pg = Path.Combine(FileHelper.RootPathGlobal, product.Folder);
            if (pg != pl)
            {
                if (Directory.Exists(pg))
                {
                    var files = Directory.GetFiles(pg, "*" + FileHelper.LicenseDataFileSuffix);
                    if (files != null && files.Length > 0)
                    {
                        foreach (var file in files)
                        {
                            var name = Path.GetFileNameWithoutExtension(file);
                            names.Add(name);
                        }
                    }
                }
            }

            foreach (var name in names)
            {
                try
                {
                    var content = FileHelper.ReadFile(product.Folder, name + FileHelper.LicenseDataFileSuffix);
                    var data = LicensePacker.Unpack(content, instance.InstanceID, instance.InstanceName, product.Code);
                    // A license that fails to unpack or validate is still listed, with null data
                    // and content. Only an exception drops it entirely.
                    if (data == null || !ValidateLicenseData(name, instance, data))
                    {
                        product.Licenses.Add(new SA3DesignTimeLicense(product, name, null, null));
                    }
                    else
                    {
                        product.Licenses.Add(new SA3DesignTimeLicense(product, name, data, content));
                    }
                }
                catch
                {
                }
            }

            product.Licenses.Sort(SA3ComponentLicense.Compare);
        }

        /// <summary>
        /// The expected file name is the license's base key, or its masked serial key when there is
        /// none. It is formatted, every '*' is turned into '0', and the result is compared with the
        /// file name without regard to case. The license must then also belong to this instance.
        /// </summary>
        private static bool ValidateLicenseData(string filename, InstanceData instance, LicenseData license)
        {
            // File name.
            var name = SA3ComponentLicense.GetBaseKey(license);
            if (string.IsNullOrEmpty(name))
            {
                name = license.MaskedSerialKey;
            }
            SerialKeyHelper.TryFormatSerialKey(ref name, false, true, "");
            name = name.Replace('*', '0');
            if (string.Compare(filename, name, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return false;
            }

            // Instance ID and name.
            if (!ValidateLicenseInstance(instance, license))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// An exact match of instance id and name, with name case ignored, is accepted. A license
        /// bound to the built-in instance id is accepted in two cases: the built-in name with
        /// SkipInstanceCheck set, or the name "*" followed by this instance's token.
        /// </summary>
        private static bool ValidateLicenseInstance(InstanceData instance, LicenseData license)
        {
            // base validation.
            if (license.InstanceId == instance.InstanceID &&
                string.Compare(license.InstanceName, instance.InstanceName, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }

            // similar validation.
            if (license.InstanceId == LicensePacker.BuiltInInstanceData.InstanceID)
            {
                // builtin data route.
                if (string.Compare(license.InstanceName, LicensePacker.BuiltInInstanceData.InstanceName,
                        StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return license.ActivationParameters.SkipInstanceCheck;
                }
                if (string.Compare(license.InstanceName, $"*{InstanceDataHelper.GetInstanceToken(instance)}",
                        StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The existing data file is unpacked before InstallProduct and InstallLicense run, because
        /// NativeData's setter clears the map. Loading it afterwards would erase the new entries.
        /// Loading it first also keeps earlier install times, since neither call overwrites an
        /// existing key.
        /// </summary>
        public static void InitProduct(Product product, LicenseData lic)
        {
            FileHelper.WriteFile(product.Folder, FileHelper.ProductInfoFile, $"<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                $"<Product Name=\"{product.Info.Name}\" Code=\"{product.Info.Code}\" Guid=\"{product.Info.Guid:N}\" />");
            if (FileHelper.HasFile(product.Folder, FileHelper.ProductDataFile))
            {
                product.Data.NativeData = FileHelper.ReadFile(product.Folder, FileHelper.ProductDataFile);
            }
            product.Data.InstallProduct();
            if (lic != null)
            {
                product.Data.InstallLicense(lic.ActivationCode);
            }
            FileHelper.WriteFile(product.Folder, FileHelper.ProductDataFile, product.Data.NativeData ?? "");
        }
    }
}
