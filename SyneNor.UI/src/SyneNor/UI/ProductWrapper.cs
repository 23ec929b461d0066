/*
 * Holds the licenses of one product, split into active and expired lists. Each LicenseViewModel
 * gets a back reference to this wrapper. RefreshLicenses rebuilds both lists from the current
 * ProductCatalog.Products without reloading it, so callers reload the catalog first when they need
 * fresh data. Both boolean flags follow list emptiness and raise their events only on a real
 * change.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace SyneNor.UI
{
    internal class ProductWrapper
    {
        private readonly string _productName;
        private bool _hasLicense;
        private bool _hasExpiredLicenses;
        private ObservableCollection<LicenseViewModel> _licenses;
        private ObservableCollection<LicenseViewModel> _expiredLicenses;
        public event EventHandler? HasLicenseChanged;
        public event EventHandler? HasExpiredLicensesChanged;

        internal ProductWrapper(string productName)
        {
            _productName = productName;
            Licenses = new ObservableCollection<LicenseViewModel>();
            ExpiredLicenses = new ObservableCollection<LicenseViewModel>();
            // The lists are filled right away, so a new wrapper already reflects the catalog as it
            // is now.
            RefreshLicenses();
        }

        public string Name
        {
            get { return _productName; }
        }

        public ObservableCollection<LicenseViewModel> Licenses
        {
            get { return _licenses; }
            private set { _licenses = value; }
        }

        public ObservableCollection<LicenseViewModel> ExpiredLicenses
        {
            get { return _expiredLicenses; }
            private set { _expiredLicenses = value; }
        }

        public bool HasLicense
        {
            get { return _hasLicense; }
            private set
            {
                // Setting the same value again raises no event, so handlers run only when the
                // state flips.
                if (_hasLicense == value)
                {
                    return;
                }

                _hasLicense = value;
                if (HasLicenseChanged != null)
                {
                    HasLicenseChanged(this, EventArgs.Empty);
                }
            }
        }

        public bool HasExpiredLicenses
        {
            get { return _hasExpiredLicenses; }
            private set
            {
                if (_hasExpiredLicenses == value)
                {
                    return;
                }

                _hasExpiredLicenses = value;
                if (HasExpiredLicensesChanged != null)
                {
                    HasExpiredLicensesChanged(this, EventArgs.Empty);
                }
            }
        }

        internal void RefreshLicenses()
        {
            Licenses.Clear();
            ExpiredLicenses.Clear();
            // Collects the licenses of every catalog entry whose ProductName matches exactly,
            // using ordinal and case-sensitive comparison, so entries sharing a name are merged.
            var subscribe = (from i in ProductCatalog.Products where i.ProductName == _productName from j in i.Licenses select j).ToList();
            // Sorting before the split keeps the status order inside both the active list and the
            // expired list.
            subscribe.Sort(ProductListItem.CompareByStatus);
            foreach (var item in subscribe)
            {
                // Each license must be a RenewableLicense, or this cast throws
                // InvalidCastException and leaves the lists partly filled.
                var grantView = new LicenseViewModel(this, (RenewableLicense)item);
                if (item.Status != LicenseState.Expired)
                {
                    this.Licenses.Add(grantView);
                }
                else
                {
                    this.ExpiredLicenses.Add(grantView);
                }
            }

            // The flags are set after both lists are complete, so change handlers see the filled
            // collections.
            HasLicense = Licenses.Count > 0;
            HasExpiredLicenses = ExpiredLicenses.Count > 0;
        }
    }
}
