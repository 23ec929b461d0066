internal sealed class ProductEntry
{
    private string physicalPath = string.Empty;
    private string guid;
    private ProductDetails product;
    private ActivationStore activation;
    private List<LicenseEntry> licenses;

    public ProductEntry(string guid)
    {
        this.guid = guid.ToUpperInvariant();
        this.physicalPath = Path.Combine(AppPaths.ProductsFolderName, guid);
        this.Details = new ProductDetails();
        this.Activation = new ActivationStore();
        this.Licenses = new List<LicenseEntry>();
    }

    public string UpperCode
    {
        get { return this.guid; }
    }

    public string FolderPath
    {
        get { return this.physicalPath; }
    }

    public ProductDetails Details
    {
        get { return this.product; }
        private set { this.product = value; }
    }

    public ActivationStore Activation
    {
        get { return this.activation; }
        private set { this.activation = value; }
    }

    public List<LicenseEntry> Licenses
    {
        get { return this.licenses; }
        private set { this.licenses = value; }
    }

    public string ProductName
    {
        get { return this.product?.ProductTitle ?? string.Empty; }
    }
}
