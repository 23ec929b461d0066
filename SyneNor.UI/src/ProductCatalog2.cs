/*
 * Builds a bindable list with one ProductWrapper for each distinct, non-empty product name in
 * ProductCatalog.Products, reloading that catalog first. Refresh(product) refreshes only that
 * product's licenses, and Refresh(null) rebuilds the whole list.
 */
using SyneNor.UI;
using System.Collections.ObjectModel;
using System.Linq;

internal class ProductCatalog2
{
    private ObservableCollection<ProductWrapper> _products;

    public ProductCatalog2()
    {
        _products = new ObservableCollection<ProductWrapper>();
        Refresh();
    }

    public ObservableCollection<ProductWrapper> Products
    {
        get { return _products; }
    }

    public void Refresh(ProductWrapper? product)
    {
        if (product != null)
        {
            product.RefreshLicenses();
        }
        else
        {
            Refresh();
        }
    }
    
    private void Refresh()
    {
        // The collection is cleared in place rather than replaced, so bindings to Products stay
        // attached and see the reset.
        _products.Clear();
        ProductCatalog.LoadProducts();

        var plans = (from p in ProductCatalog.Products where !string.IsNullOrEmpty(p.ProductName) select p.ProductName).Distinct().ToList();
        foreach (var planName in plans)
        {
            _products.Add(new ProductWrapper(planName));
        }
    }
}
