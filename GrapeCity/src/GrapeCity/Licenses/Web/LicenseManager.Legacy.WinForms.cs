/*
 * Two license providers, one for the web forms viewer and one for the web designer. Each delegates
 * GetLicense to a WebLicense built for its Features value and checks a license against that same
 * feature through LicenseExtensions.IsLicensed. The providers differ only in that value, so a
 * provider and its check must name the same feature.
 */
namespace GrapeCity.Licenses.Web
{
  using GrapeCity.ActiveReports.Design.Win.Internal;
  using System;
  using System.ComponentModel;

#pragma warning disable CS1591
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class ActiveReportsWebFormsViewerLicenseProvider : LicenseProvider
  {
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
    {
      // A new WebLicense is created on each call, and allowExceptions is passed through unchanged.
      return new WebLicense(Features.WebFormsViewer).GetLicense(context, type, instance, allowExceptions);
    }

    public static bool IsLicensed(License license)
    {
      return LicenseExtensions.IsLicensed(license, Features.WebFormsViewer);
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public class ActiveReportsWebDesignerLicenseProvider : LicenseProvider
  {
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
    {
      return new WebLicense(Features.WebDesigner).GetLicense(context, type, instance, allowExceptions);
    }

    public static bool IsLicensed(License license)
    {
      return LicenseExtensions.IsLicensed(license, Features.WebDesigner);
    }
  }

#pragma warning restore CS1591
}
