/*
 * Represents a product license loaded from a file, keeping the owning product and the file name.
 * The display name is the file name passed through SerialKeyHelper formatting. Built-in trials
 * expire thirty days after their recorded install date.
 */
using System;
namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
    internal sealed class FileLicense : ProductLicense
    {
        private readonly Product _product;
        private readonly string _filename;
        private readonly string _displayName;
        public FileLicense(Product product, string filename, LicenseInfo data, string nativeData) : base(data, nativeData)
        {
            _product = product;
            _filename = filename;
            // The formatting works on the parameter copy, so FileName keeps the unformatted name.
            SerialKeyHelper.TryFormatSerialKey(ref filename, true, true, "");
            _displayName = filename;
        }
        public Product Product
        {
            get
            {
                return _product;
            }
        }
        public string FileName
        {
            get
            {
                return _filename;
            }
        }
        public override string DisplayName
        {
            get
            {
                return _displayName;
            }
        }
        public override DateTimeOffset? ExpiredDate
        {
            get
            {
                if (BuiltInTrial)
                {
                    if (Trial && Data != null)
                    {
                        var installTime = Product.Data.GetLicenseInstallDate(Data.ActivationCode);
                        // An install date up to one day ahead of now is accepted, so an install on
                        // day 0 gives expiry on day 30. A missing or later date falls back to the
                        // base expiry.
                        if (installTime != null && installTime <= DateTimeOffset.UtcNow.AddDays(1))
                        {
                            return installTime.Value.AddDays(30);
                        }
                    }
                }
                return base.ExpiredDate;
            }
        }
    }
}
