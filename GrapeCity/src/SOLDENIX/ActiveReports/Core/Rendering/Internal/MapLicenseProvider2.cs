/*
 * Supplies the map renderer with a licensing flag and a banner text, both fixed at construction.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Map;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class MapLicenseProvider2 : IMapLicenseProvider
	{
		private bool _isLicensed;
		private string _mapLicenseBanner;

		public MapLicenseProvider2(LicenseLevel? licenseLevel, string mapLicenseBanner)
		{
			// Only Professional and ProfessionalTrial count as licensed; a null level or any other
			// level leaves IsLicensed false.
			IsLicensed = licenseLevel.HasValue && (licenseLevel.Value == LicenseLevel.Professional || licenseLevel.Value == LicenseLevel.ProfessionalTrial);
			// The banner is stored as given, null included.
			MapLicenseBanner = mapLicenseBanner;
		}

		public bool IsLicensed
		{
			get => _isLicensed;
			private set => _isLicensed = value;
		}

		public string MapLicenseBanner
		{
			get => _mapLicenseBanner;
			private set => _mapLicenseBanner = value;
		}
	}
}
