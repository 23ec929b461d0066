/*
 * Holds the license key as a const string, which the compiler inlines at every use.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal static class ProductLicense
  {
    internal const string LicenseKey = "<license-key>";
  }
}
