/*
 * Binds the generic licensing base to ActiveReportsProduct, so derived license classes report that
 * product's identifier, name and version.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.Windows.Forms;
namespace GrapeCity.ActiveReports.Win.Internal
{
    [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed")]
    internal abstract class ProductLicenseBase : LicenseBase2<ActiveReportsProduct>
    {
    }
}
