/// <summary>
/// Wraps a product and a renewable license, both fixed at construction, and turns the license into
/// display values that are worked out again on each property read. StateText maps the status to a
/// resource string. Expired and Lapsed share the expired label, and None or any other value gives
/// an empty label. A trial then appends a space and the trial label, so a trial with no status
/// yields a leading space before that label. Version shows the license version, or an all-versions
/// text when the license is unversioned. CanRefresh also requires that the client connection mode
/// is not "offline". Every display property reads License, so it must be non-null.
/// </summary>
internal class LicenseViewModel {
    private SyneNor.UI.ProductWrapper _product;
    private RenewableLicense _license;
    internal LicenseViewModel(SyneNor.UI.ProductWrapper product, RenewableLicense license)
    {
        Product = product;
        License = license;
    }
    public SyneNor.UI.ProductWrapper Product
    {
        get
        {
            return _product;
        }
        private set
        {
            _product = value;
        }
    }
    public RenewableLicense License
    {
        get
        {
            return _license;
        }
        private set
        {
            _license = value;
        }
    }
    public string DisplayName => License.DisplayName;
    public string Edition => License.Edition;
    public bool IsTrial => License.IsTrial;
    public int StateCode => (int)License.Status;
    public string StateText
    {
        get
        {
            string label;
            switch (License.Status)
            {
                case LicenseState.Invalid:
                    label = SyneNor.StringResources.GetString("License_Invalid");
                    break;
                case LicenseState.Expired:
                    label = SyneNor.StringResources.GetString("License_Expired");
                    break;
                case LicenseState.Lapsed:
                    label = SyneNor.StringResources.GetString("License_Expired");
                    break;
                case LicenseState.Valid:
                    label = SyneNor.StringResources.GetString("License_Valid");
                    break;
                default:
                    label = "";
                    break;
            }
            string text = label;
            if (IsTrial)
            {
                text += " " + SyneNor.StringResources.GetString("License_Trial");
            }
            return text;
        }
    }
    public string Version
    {
        get
        {
            if (!License.IsUnversioned)
            {
                return License.Version.ToString();
            }
            return SyneNor.StringResources.GetString("Text_AllVersion");
        }
    }
    public string ExpiredText => SyneNor.StringResources.GetExpirationText(License);
    public bool CanRefresh => License.CanRefresh && SyneNor.ClientSettingsHelper.Current.UIConnectionMode != "offline";
    public bool CanDeactivate => License.CanDeactivate;
}
