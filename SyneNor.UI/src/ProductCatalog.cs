using System.IO;
using System.Xml.Linq;

/// <summary>
/// The products of the licence store, read from the product folders of both roots.
/// </summary>
internal static class ProductCatalog
{
    private static HardwareFingerprint machine;

    public static List<InstalledProduct> Products { get; private set; } = new List<InstalledProduct>();

    public static void LoadProducts()
    {
        var products = new List<InstalledProduct>();
        var codes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var root in new[] { LicenseStorage.DataRoot, LicenseStorage.LocalRoot })
        {
            var folder = Path.Combine(root, LicenseStorage.ProductsFolderName);
            if (Directory.Exists(folder))
            {
                foreach (var d in Directory.GetDirectories(folder))
                    codes.Add(Path.GetFileName(d));
            }
        }

        var current = GetMachine();
        foreach (var code in codes)
        {
            var product = Load(code, current);
            if (product != null)
                products.Add(product);
        }

        products.Sort((x, y) => string.CompareOrdinal(x.Code, y.Code));
        Products = products;
    }

    /// <summary>
    /// This machine as the licences name it; the id is the one the licence client keeps.
    /// </summary>
    private static HardwareFingerprint GetMachine()
    {
        if (machine != null)
            return machine;

        Guid.TryParseExact(LicenseStorage.ReadSecureText(LicenseStorage.ConfigFileSuffix, LicenseStorage.DataFileSuffix), "N", out var id);
        machine = new HardwareFingerprint(Environment.MachineName, id, Environment.UserName, Environment.UserDomainName, Environment.OSVersion.ToString(), "");
        return machine;
    }

    private static InstalledProduct Load(string code, HardwareFingerprint current)
    {
        try
        {
            var product = new InstalledProduct(code);
            LoadInfo(product);
            product.State.Load(LicenseStorage.ReadSecureText(product.FolderPath, LicenseStorage.StateFileSuffix));
            LoadLicenses(product, current);
            return product;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// The product's name, from its info file when the code there is the folder's.
    /// </summary>
    private static void LoadInfo(InstalledProduct product)
    {
        var text = LicenseStorage.ReadSecureText(product.FolderPath, LicenseStorage.InfoFileSuffix);
        if (string.IsNullOrEmpty(text))
            return;

        try
        {
            var element = XDocument.Parse(text).Element("Product");
            if (element == null)
                return;

            var code = (element.Attribute("Code")?.Value ?? string.Empty).Trim();
            if (string.Compare(code, product.Code, StringComparison.OrdinalIgnoreCase) == 0)
                product.ProductName = (element.Attribute("Name")?.Value ?? string.Empty).Trim();
        }
        catch
        {
        }
    }

    /// <summary>
    /// Each licence file of the product; one that does not resolve for this machine, or is stored
    /// under another key, is listed without a record.
    /// </summary>
    private static void LoadLicenses(InstalledProduct product, HardwareFingerprint current)
    {
        var names = new HashSet<string>();
        foreach (var root in new[] { LicenseStorage.DataRoot, LicenseStorage.LocalRoot })
        {
            var folder = Path.Combine(root, product.FolderPath);
            if (Directory.Exists(folder))
            {
                foreach (var f in Directory.GetFiles(folder, "*" + LicenseStorage.LicenseFileSuffix))
                    names.Add(Path.GetFileNameWithoutExtension(f));
            }
        }

        foreach (var name in names)
        {
            try
            {
                var text = LicenseStorage.ReadSecureText(product.FolderPath, name + LicenseStorage.LicenseFileSuffix);
                var record = LicenseResolver.Resolve(text, current.MachineId, current.ProductKey, product.Code);
                if (record == null || !IsEnabled(name, current, record))
                    product.Licenses.Add(new RenewableLicense(product, name, null, null));
                else
                    product.Licenses.Add(new RenewableLicense(product, name, record, text));
            }
            catch
            {
            }
        }

        product.Licenses.Sort(ProductListItem.CompareByStatus);
    }

    private static bool IsEnabled(string name, HardwareFingerprint current, ActivationRecord record)
    {
        var key = ProductListItem.ReadBlockKey(record);
        if (string.IsNullOrEmpty(key))
            key = record.ActivationKey;
        KeyFormatter.TryNormalizeKey(ref key, false, true, "");
        if (string.Compare(name, key.Replace('*', '0'), StringComparison.OrdinalIgnoreCase) != 0)
            return false;

        // This machine, or any machine: the wildcard for every one, or '*' and this machine's
        // checksum.
        if (record.ServerId == current.MachineId && string.Compare(record.ProductKey, current.ProductKey, StringComparison.OrdinalIgnoreCase) == 0)
            return true;
        if (record.ServerId == LicenseResolver.EmptyProfile.MachineId)
        {
            if (string.Compare(record.ProductKey, LicenseResolver.EmptyProfile.ProductKey, StringComparison.OrdinalIgnoreCase) == 0)
                return record.Flags.IsSecondary;
            if (string.Compare(record.ProductKey, "*" + Checksums.ComputeChecksum(current), StringComparison.OrdinalIgnoreCase) == 0)
                return true;
        }
        return false;
    }
}
