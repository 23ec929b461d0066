/*
 * Reports the map license state from a license level, along with the banner text the caller
 * supplied.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Components.Map;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class BannerLicenseProvider : IMapLicenseProvider
    {
        public BannerLicenseProvider(LicenseLevel? level, string mapLicenseBanner)
        {
            // Only Professional or ProfessionalTrial count as licensed; a null level or any other
            // level gives false.
            IsLicensed = level == LicenseLevel.Professional || level == LicenseLevel.ProfessionalTrial;
            MapLicenseBanner = mapLicenseBanner;
        }

        public bool IsLicensed { get; private set; }

        public string MapLicenseBanner { get; private set; }
    }
}
