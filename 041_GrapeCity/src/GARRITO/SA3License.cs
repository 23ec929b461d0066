/*
 * Gathers the component licenses found for a product and feature, and keeps the best-ranked one as
 * current. The key, edition, state and trial flag come from that current license. The product
 * switches along with it, so they always describe the same pair.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace GARRITO
{
    internal sealed class SA3License : License
    {
        private bool isRuntime;
        private string feature;
        private ProductDescriptor currentProduct;
        private SA3ComponentLicense currentLicense;
        private List<SA3ComponentLicense> licenses = new List<SA3ComponentLicense>();
        private SA3RuntimeTrace trace = new SA3RuntimeTrace();

        internal SA3License(bool isRuntime, string feature, ProductDescriptor product)
        {
            this.isRuntime = isRuntime;
            this.feature = feature;
            currentProduct = product;
        }

        /// <summary>
        /// Only the first license of each batch is compared with the current one, so which license
        /// becomes current depends on the order of the batch. A batch that wins also replaces the
        /// product.
        /// </summary>
        internal void AddComponentLicenses(IEnumerable<SA3ComponentLicense> licenses, ProductDescriptor product)
        {
            if (!licenses.Any())
            {
                return;
            }
            var list = this.licenses;
            list.AddRange(licenses);
            var first = licenses.First();
            if (currentLicense == null || SA3ComponentLicense.Compare(first, currentLicense) < 0)
            {
                currentLicense = first;
                currentProduct = product;
            }
        }

        internal bool IsRuntime { get { return isRuntime; } }
        internal string Feature { get { return feature; } }
        internal ProductDescriptor Product { get { return currentProduct; } }
        internal string ProductName { get { return this.Product.ProductName ?? string.Empty; } }
        internal SA3ComponentLicense CurrentInnerLicense { get { return currentLicense; } }
        internal string Edition { get { return currentLicense?.Edition ?? string.Empty; } }
        public override string LicenseKey { get { return currentLicense?.DisplayName ?? string.Empty; } }
        /// <summary>
        /// None means no license was ever added, as distinct from the states of a held license.
        /// </summary>
        internal ActivationState State { get { return currentLicense?.State ?? ActivationState.None; } }
        internal bool Trial { get { return currentLicense != null && currentLicense.Trial; } }
        internal IEnumerable<SA3ComponentLicense> AllInnerLicenses { get {
                return licenses;
            } }
        internal SA3RuntimeTrace RuntimeTrace { get { return trace; } }

        public override void Dispose()
        {
        }
    }
}
