/*
 * Two license providers, one for the web forms viewer feature and one for the web designer
 * feature. Each one passes the license lookup to a WebLicenseHandler built for its feature. Each
 * also offers a static check of whether a given License carries that feature.
 */
namespace GrapeCity.Licenses.Web
{
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public class ActiveReportsWebFormsViewerLicenseProvider : System.ComponentModel.LicenseProvider
  {
    public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions)
    {
      // A new handler is created on every request, so no license state is carried from one lookup
      // to the next. Only the feature value makes this the viewer check.
      return new GrapeCity.ActiveReports.Win.Internal.WebLicenseHandler(GrapeCity.Licenses.Features.WebFormsViewer).GetLicense(context, type, instance, allowExceptions);
    }

    public static bool IsLicensed(System.ComponentModel.License license)
    {
      // This is true only if the license grants WebFormsViewer. Holding WebDesigner alone does not
      // pass this check.
      return GrapeCity.ActiveReports.Win.Internal.LicenseExtensions.IsLicensed(license, GrapeCity.Licenses.Features.WebFormsViewer);
    }
  }

  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public class ActiveReportsWebDesignerLicenseProvider : System.ComponentModel.LicenseProvider
  {
    public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions)
    {
      // This is the same delegation as the viewer provider, but the handler is given WebDesigner.
      return new GrapeCity.ActiveReports.Win.Internal.WebLicenseHandler(GrapeCity.Licenses.Features.WebDesigner).GetLicense(context, type, instance, allowExceptions);
    }

    public static bool IsLicensed(System.ComponentModel.License license)
    {
      return GrapeCity.ActiveReports.Win.Internal.LicenseExtensions.IsLicensed(license, GrapeCity.Licenses.Features.WebDesigner);
    }
  }
}
