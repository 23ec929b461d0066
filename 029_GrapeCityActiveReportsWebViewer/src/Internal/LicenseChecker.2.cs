/*
 * Lets callers fail fast unless a PageReport reports a Professional or Server license level.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using System;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
	/// <summary>
	/// Checks the report viewer license.
	/// </summary>
	internal static class LicenseChecker
	{
		/// <summary>
		/// The level is read once, on the first check, and cached for later calls.
		/// </summary>
		private static readonly Lazy<LicenseLevel> _licenseLevel = new Lazy<LicenseLevel>(() => new PageReport().LicenseLevel);
		private static LicenseLevel licenseLevel => _licenseLevel.Value;
		public static void CheckLicense()
		{
			switch (licenseLevel)
			{
				case LicenseLevel.Professional:
				case LicenseLevel.Server:
					break;
				// Any other level throws.
				default:
					throw new Exception("Professional license required.");
			}
		}
	}
}
