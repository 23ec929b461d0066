using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Licensing.Resources;
using GrapeCity.Licenses;

namespace GrapeCity.Licenses.Web
{
	// The web licence and its feature test are the WinForms viewer's licence chain (Viewer.Win.Internal, built):
	// Win.Internal's WebLicense on AboutBoxHostBase is the same class as WebLicenseProvider on LicenseAboutBox, and its
	// licences are LicenseHandles, which that chain's LicenseExtensions reads.
	using WebLicense = GrapeCity.ActiveReports.Viewer.Win.Internal.WebLicenseProvider;
	using LicenseExtensions = GrapeCity.ActiveReports.Viewer.Win.Internal.LicenseExtensions;

	/// <summary>
	/// Licensing system for ActiveReports library for ASP.NET viewer.
	/// For more samples, see http://msdn.microsoft.com/en-us/library/system.componentmodel.licenseprovider.aspx
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ActiveReportsWebFormsViewerLicenseProvider : LicenseProvider
	{
		/// <summary>
		/// Returns the runtime license for specific context. Called by
		/// .NET Framework when a control requires a license at runtime.
		/// </summary>
		/// <param name="context">The LicenseContext to use for validation.</param>
		/// <param name="type">The Type of the component that is being licensed.</param>
		/// <param name="instance">The specific instance of the type being licensed.</param>
		/// <param name="allowExceptions">True if exceptions are allowed during the license validation process, otherwise, false.</param>
		/// <returns>The license to use for the specific context.</returns>
		public override License GetLicense(
			LicenseContext context,
			Type type,
			object instance,
			bool allowExceptions)
		{
			// A new WebLicense is built for every call and checks the WebFormsViewer feature, so
			// web viewer failures throw a LicenseException rather than showing a dialog.
			return new WebLicense(GrapeCity.Licenses.Features.WebFormsViewer).GetLicense(context, type, instance, allowExceptions);
		}

		/// <summary>
		/// Determines whether the license grants the ActiveReports for ASP.NET viewer feature.
		/// </summary>
		/// <param name="license">License to test.</param>
		public static bool IsLicensed(License license)
		{
			// Checks only the WebFormsViewer feature; holding a WebDesigner license alone does not
			// satisfy this test.
			return LicenseExtensions.IsLicensed(license, Features.WebFormsViewer);
		}
	}

	/// <summary>
	/// Licensing system for ActiveReports library for ASP.NET designer.
	/// For more samples, see http://msdn.microsoft.com/en-us/library/system.componentmodel.licenseprovider.aspx
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ActiveReportsWebDesignerLicenseProvider : LicenseProvider
	{
		/// <summary>
		/// Returns the runtime license for specific context. Called by
		/// .NET Framework when a control requires a license at runtime.
		/// </summary>
		/// <param name="context">The LicenseContext to use for validation.</param>
		/// <param name="type">The Type of the component that is being licensed.</param>
		/// <param name="instance">The specific instance of the type being licensed.</param>
		/// <param name="allowExceptions">True if exceptions are allowed during the license validation process, otherwise, false.</param>
		/// <returns>The license to use for the specific context.</returns>
		public override License GetLicense(
			LicenseContext context,
			Type type,
			object instance,
			bool allowExceptions)
		{
			// A new WebLicense is built for every call and checks the WebDesigner feature; a
			// missing license throws a LicenseException from OnError instead of ending the
			// process.
			return new WebLicense(GrapeCity.Licenses.Features.WebDesigner).GetLicense(context, type, instance, allowExceptions);

		}
		/// <summary>
		/// Determines whether the license grants the ActiveReports for ASP.NET designer feature.
		/// </summary>
		/// <param name="license">License to test.</param>
		public static bool IsLicensed(License license)
		{
			// Checks only the WebDesigner feature; holding a WebFormsViewer license alone does not
			// satisfy this test.
			return LicenseExtensions.IsLicensed(license, Features.WebDesigner);
		}
	}
}
