using System.IO;

/// <summary>
/// A product folder of the licence store, with its licences.
/// </summary>
internal sealed class InstalledProduct
{
    public InstalledProduct(string code)
    {
        this.Code = code.ToUpperInvariant();
        this.FolderPath = Path.Combine(LicenseStorage.ProductsFolderName, code);
        this.State = new InstallState();
        this.Licenses = new List<ProductListItem>();
    }

    public string Code { get; }

    public string FolderPath { get; }

    public string ProductName { get; set; } = string.Empty;

    public InstallState State { get; }

    public List<ProductListItem> Licenses { get; }
}
