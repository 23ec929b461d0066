using System;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	internal static class LicenseChecker
	{
		/// <summary>
		/// Gets the license level from LicenseManager.
		/// </summary>
		/// <value><see cref="LicenseLevel.Embedded"/> and <see cref="LicenseLevel.Professional"/> both allow the service to run.</value>
		private static GrapeCity.ActiveReports.Extensibility.Rendering.Components.LicenseLevel CurrentLicenseLevel
		{
			get { return _licenseLevel.Value; }
		}

		/// <summary>
		/// The level is read once per process, so later license changes are not seen.
		/// </summary>
		private static readonly Lazy<LicenseLevel> _licenseLevel = new Lazy<LicenseLevel>(() => new PageReport().LicenseLevel);

		public static void CheckLicense()
		{
			// Any level other than these two throws.
			if (CurrentLicenseLevel != LicenseLevel.Embedded && CurrentLicenseLevel != LicenseLevel.Professional)
			{
				throw new Exception("Professional license required.");
			}
		}
	}
}
