/*
 * Collects the product licenses found for a licensed component and keeps the best-ranked one, with
 * its product, as the current license. Callers may add batches repeatedly through
 * AddComponentLicenses, and each batch's first entry is weighed against the current pick with
 * ProductLicense.Compare. The edition, key, state and trial properties read through the current
 * pick. Until a pick is set they give empty, None or false.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
    internal sealed class ComponentLicense : License
    {
        private bool isRuntime;
        private string feature;
        private LicensedProduct currentProduct;
        private ProductLicense currentLicense;
        /// <summary>
        /// Every added license is kept here in arrival order, whether or not it became current.
        /// </summary>
        private List<ProductLicense> licenses = new List<ProductLicense>();
        private LicenseTrace trace = new LicenseTrace();
        /// <summary>
        /// The product passed here stays the reported Product until a batch with a better-ranked
        /// license replaces it.
        /// </summary>
        internal ComponentLicense(bool isRuntime, string feature, LicensedProduct product)
        {
            this.isRuntime = isRuntime;
            this.feature = feature;
            currentProduct = product;
        }
        internal void AddComponentLicenses(IEnumerable<ProductLicense> licenses, LicensedProduct product)
        {
            // An empty batch leaves both the list and the current pick untouched.
            if (!licenses.Any())
            {
                return;
            }
            this.licenses.AddRange(licenses);
            // Only the batch's first entry is ranked against the current pick; a negative Compare
            // result means it ranks ahead.
            var license = licenses.First();
            if (currentLicense == null || ProductLicense.Compare(license, currentLicense) < 0)
            {
                currentLicense = license;
                currentProduct = product;
            }
        }
        internal bool IsRuntime
        {
            get
            {
                return isRuntime;
            }
        }
        internal string Feature
        {
            get
            {
                return feature;
            }
        }
        internal LicensedProduct Product
        {
            get
            {
                return currentProduct;
            }
        }
        internal string ProductName
        {
            get
            {
                return Product.ProductName ?? string.Empty;
            }
        }
        internal ProductLicense CurrentInnerLicense
        {
            get
            {
                return currentLicense;
            }
        }
        internal string Edition
        {
            get
            {
                if (currentLicense != null)
                {
                    return currentLicense.Edition;
                }
                return string.Empty;
            }
        }
        public override string LicenseKey
        {
            get
            {
                if (currentLicense != null)
                {
                    // Reports the current license's display name as the license key.
                    return currentLicense.DisplayName;
                }
                return string.Empty;
            }
        }
        internal ActivationApi.ActivationState State
        {
            get
            {
                if (currentLicense != null)
                {
                    return currentLicense.State;
                }
                return ActivationApi.ActivationState.None;
            }
        }
        internal bool Trial
        {
            get
            {
                return currentLicense != null ? currentLicense.Trial : false;
            }
        }
        internal IEnumerable<ProductLicense> AllInnerLicenses
        {
            get
            {
                return licenses;
            }
        }
        internal LicenseTrace RuntimeTrace
        {
            get { return trace; }
        }
        /// <summary>
        /// Disposing releases nothing; the collected licenses stay readable afterwards.
        /// </summary>
        public override void Dispose()
        {
        }
    }
}
