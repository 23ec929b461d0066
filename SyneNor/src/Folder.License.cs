#nullable enable

internal sealed class ProductLicenseEntry : LicenseEntry
{
    private ProductEntry folder;
    
    private string file;

    private string id;

    public ProductLicenseEntry(ProductEntry folder, string file, ActivationInfo? data, string? licenseFile) : base(data, licenseFile)
    {
        this.folder = folder;
        this.file = file;

        LicenseFormat.Normalize(ref file, true, true, "");
        this.id = file;
    }

    public ProductEntry Product
    {
        get { return this.folder; }
    }

    public string FolderName
    {
        get { return this.file; }
    }

    public override string SortName
    {
        get { return this.id; }
    }

    public override DateTimeOffset? ExpiryDate
    {
        get
        {
            if (IsTrial && HasRenewal)
            {
                if (this.License == null)
                    return base.ExpiryDate;

                var ownerTime = this.Product.Activation.GetEntryTime(this.License.LicenseId);
                if (ownerTime.HasValue && ownerTime.Value <= DateTimeOffset.UtcNow.AddDays(1))
                {
                    var test = ownerTime.Value.AddDays(30);
                    return test;
                }
            }

            return base.ExpiryDate;
        }
    }
}
