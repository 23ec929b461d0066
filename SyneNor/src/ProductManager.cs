using System.IO;
using System.Security;
using System.Xml.Linq;

#nullable enable

/// <summary>
/// To load and save the data
/// </summary>
internal static class ProductManager
{
    private static List<ProductEntry> folders = new();

    private static ActivationRecord? deviceSpecification;

    /// <summary>
    /// The data read from the folders, should be cleaned or reloaded before use
    /// </summary>
    public static List<ProductEntry> Products 
    {
        get { return folders; }
        private set { folders = value; }
    }

    public static void Refresh()
    {
        Products = new List<ProductEntry>();

        // iterate both data roots
        var products = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        var systemApplicationPath = Path.Combine(AppPaths.RoamingDataRoot, AppPaths.ProductsFolderName);
        if (Directory.Exists(systemApplicationPath))
        {
            foreach (var d in Directory.GetDirectories(systemApplicationPath))
            {
                products.Add(Path.GetFileName(d));
            }
        }

        var userApplicationPath = Path.Combine(AppPaths.LocalDataRoot, AppPaths.ProductsFolderName);
        if (userApplicationPath != systemApplicationPath && Directory.Exists(userApplicationPath))
        {
            foreach (var d in Directory.GetDirectories(userApplicationPath))
            {
                products.Add(Path.GetFileName(d));
            }
        }

        // use a cache copy
        var deviceConfiguration = GetHostInfo();
        foreach (var p in products)
        {
            var f = LoadFile(p, deviceConfiguration);
            if (f != null)
                Products.Add(f);
        }

        // sort the data
        Products.Sort(static (x, y) => string.CompareOrdinal(x.UpperCode, y.UpperCode));
    }

    /// <summary>
    /// Load an existing product registry folder
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public static ProductEntry? LoadProduct(string path)
    {
        var guid = Path.GetFileName(path);
        var deviceConfiguration = GetHostInfo();
        return LoadFile(guid, deviceConfiguration);
    }

    /// <summary>
    /// Return the current device specification or create it
    /// </summary>
    /// <returns></returns>
    public static ActivationRecord GetHostInfo()
    {
        if (deviceSpecification != null)
            return deviceSpecification;

        Guid guid;
        Guid.TryParseExact(AppPaths.ReadFileLocked(AppPaths.ConfigSuffix, AppPaths.DataSuffix), "N", out guid);
        deviceSpecification = new ActivationRecord(Environment.MachineName, guid, Environment.UserName, Environment.UserDomainName, Environment.OSVersion.ToString(), "");
        return deviceSpecification;
    }

    /// <summary>
    /// Load a product folder
    /// </summary>
    /// <param name="guid"></param>
    /// <param name="deviceInfo"></param>
    private static ProductEntry? LoadFile(string guid, ActivationRecord deviceInfo)
    {
        try
        {
            var folder = new ProductEntry(guid);
    
            LoadProductDetails(folder);

            LoadDisableInfo(folder);

            LoadLicense(folder, deviceInfo);
            
            return folder;
        }
        catch(Exception e)
        {
            Console.WriteLine(e.Message);

            return null;
        }            
    }

    /// <summary>
    /// Load the product information when its code matches the folder
    /// </summary>
    /// <param name="folder"></param>
    private static void LoadProductDetails(ProductEntry folder)
    {
        var fileContent = AppPaths.ReadFileLocked(folder.FolderPath, AppPaths.InfoSuffix);
        if (string.IsNullOrEmpty(fileContent))
            return;

        try
        {
            var element = XDocument.Parse(fileContent).Element("Product");
            if (element == null)
                return;

            var code = (element.Attribute("Code")?.Value ?? string.Empty).Trim();
            var name = (element.Attribute("Name")?.Value ?? string.Empty).Trim();
            var guid = (element.Attribute("Guid")?.Value ?? string.Empty).Trim();
            if (string.Compare(code, folder.UpperCode, StringComparison.OrdinalIgnoreCase) == 0)
            {
                folder.Details.ProductCode = code;
                folder.Details.ProductTitle = name;
                folder.Details.ProductGuid = Guid.Parse(guid);
            }
        }
        catch
        {
        }
    }

    private static void LoadDisableInfo(ProductEntry folder)
    {
        var fileContent = AppPaths.ReadFileLocked(folder.FolderPath, AppPaths.LegacyDataSuffix);
        if (string.IsNullOrEmpty(fileContent))
            return;

        folder.Activation.StateText = fileContent;
    }

    // Load the license values
    private static void LoadLicense(ProductEntry folder, ActivationRecord deviceInfo)
    {
        // The local license file location
        var licenseLocations = new HashSet<string>();

        var systemFolderPath = Path.Combine(AppPaths.RoamingDataRoot, folder.FolderPath);
        if (Directory.Exists(systemFolderPath))
        {
            var files = Directory.GetFiles(systemFolderPath, "*" + AppPaths.LicenseSuffix);
            if (files != null && files.Length > 0)
            {
                foreach (var f in files)
                {
                    // remove LicenseSuffix
                    var name = Path.GetFileNameWithoutExtension(f);
                    licenseLocations.Add(name);
                }
            }
        }

        var userFolderPath = Path.Combine(AppPaths.LocalDataRoot, folder.FolderPath);
        if (userFolderPath != systemFolderPath && Directory.Exists(userFolderPath))
        {
            var files = Directory.GetFiles(userFolderPath, "*" + AppPaths.LicenseSuffix);
            if (files != null && files.Length > 0)
            {
                foreach (var f in files)
                {
                    // remove LicenseSuffix
                    var name = Path.GetFileNameWithoutExtension(f);
                    licenseLocations.Add(name);
                }
            }
        }

        //
        // load the content
        //

        foreach (var l in licenseLocations)
        {
            try
            {
                var fileContent = AppPaths.ReadFileLocked(folder.FolderPath, l + AppPaths.LicenseSuffix);
                var license = LicenseParser.ParseLicense(fileContent, deviceInfo.InstallId, deviceInfo.Label, folder.UpperCode);
                if (license == null || !IsLicenseEnabled(l, deviceInfo, license))
                {
                    // Add license as disabled
                    folder.Licenses.Add(new ProductLicenseEntry(folder, l, null, null));
                }
                else
                {
                    folder.Licenses.Add(new ProductLicenseEntry(folder, l, license, fileContent));
                }
            }
            catch
            {                
            }
        }

        // Sort the data
        folder.Licenses.Sort(static (x, y) => LicenseEntry.Compare(x, y));
    }


    private static bool IsLicenseEnabled(string file, ActivationRecord current, ActivationInfo membership)
    {
        var id = LicenseEntry.ExtractBlockKey(membership);
        if (string.IsNullOrEmpty(id))
        {
            id = membership.Customer;
        }

        LicenseFormat.Normalize(ref id, false, true, "");

        // Ensure 'asterisk' ID are matched
        id = id.Replace('*', '0');

        if (string.Compare(file, id, StringComparison.OrdinalIgnoreCase) != 0)
        {
            return false;
        }

        // Check for specific conditions
        if (!IsDomainLicenseEnabled(current, membership))
        {
            return false;
        }

        return true;
    }

    private static bool IsDomainLicenseEnabled(ActivationRecord current, ActivationInfo membership)
    {
        // Same device
        if (membership.ProductId == current.InstallId && string.Compare(membership.Product, current.Label, StringComparison.OrdinalIgnoreCase) == 0)
        {
            return true;
        }

        // Wildcard device
        if (membership.ProductId == LicenseParser.DefaultKey.InstallId)
        {
            if (string.Compare(membership.Product, LicenseParser.DefaultKey.Label, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return membership.Features.IsEnterprise;
            }
            if (string.Compare(membership.Product, "*" + KeyHashing.ComputeKeyHash(current),  StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }
        }

        return false;
    }

    public static void SaveProduct(ProductEntry folder, ActivationInfo? activation)
    {
        var details = folder.Details;
        AppPaths.WriteFileLocked(folder.FolderPath, AppPaths.InfoSuffix, $"<?xml version=\"1.0\" encoding=\"utf-8\"?><Product Name=\"{SecurityElement.Escape(details.ProductTitle)}\" Code=\"{SecurityElement.Escape(details.ProductCode)}\" Guid=\"{details.ProductGuid:N}\" />");

        if (AppPaths.FileExistsAnywhere(folder.FolderPath, AppPaths.LegacyDataSuffix))
        {
            folder.Activation.StateText = AppPaths.ReadFileLocked(folder.FolderPath, AppPaths.LegacyDataSuffix);
        }

        folder.Activation.EnsureDefaultEntry();
        if (activation != null)
        {
            folder.Activation.EnsureEntry(activation.LicenseId);
        }

        AppPaths.WriteFileLocked(folder.FolderPath, AppPaths.LegacyDataSuffix, folder.Activation.StateText ?? "");
    }
}
