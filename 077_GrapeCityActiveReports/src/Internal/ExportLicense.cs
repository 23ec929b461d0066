/*
 * Narrows the engine licence checks to export. FeatureRequired makes the inherited dialog logic
 * demand Features3.Export. The static helpers hide the base ones, so callers test the export or
 * export-pro flag instead of the engine flags.
 */
namespace GrapeCity.ActiveReports.Internal
{
    internal class ExportLicense : LicenseHelper
    {
        internal override GrapeCity.Licenses.Features3 FeatureRequired
        {
            get
            {
                return GrapeCity.Licenses.Features3.Export;
            }
        }

        public static new bool IsLicensed(System.ComponentModel.License license)
        {
            return license.IsLicensed(GrapeCity.Licenses.Features3.Export);
        }

        public static new bool IsProLicensed(System.ComponentModel.License license)
        {
            return license.IsLicensed(GrapeCity.Licenses.Features3.ExportPro);
        }

        /// <summary>
        /// A null licence, or any licence that is not a LicenseInstance, counts as trial.
        /// </summary>
        public static new bool IsTrial(System.ComponentModel.License license)
        {
            if (license is LicenseInstance l)
                return l.Info.IsTrial;
            return true;
        }
    }
}
