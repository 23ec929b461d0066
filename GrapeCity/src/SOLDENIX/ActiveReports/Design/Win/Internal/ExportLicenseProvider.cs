using System.ComponentModel;
using GrapeCity.Licenses;

using Features1 = GrapeCity.Licenses.Features;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Same as the engine provider but requires the Export feature.
    /// </summary>
    internal class ExportLicenseProvider : EngineLicenseProvider
    {
        /// <summary>
        /// Feature of Engine Required
        /// </summary>
        internal override Features1 FeatureRequired
        {
            get
            {
                return Features1.Export;
            }
        }


        /// <summary>
        /// Check current license
        /// </summary>
        /// <param name="License"></param>
        /// <returns></returns>
        public static new bool IsLicensed(License License)
        {
            return License.IsLicensed(Features1.Export);
        }

        /// <summary>
        /// Check current license
        /// </summary>
        /// <param name="License"></param>
        /// <returns></returns>
        public static new bool IsProLicensed(License License)
        {
            return License.IsLicensed(Features1.ExportPro);
        }

        /// <summary>
        /// Check current license
        /// </summary>
        /// <param name="License"></param>
        /// <returns></returns>
        public static new bool IsTrial(License License)
        {
            // Anything other than a ProductLicenseWrapper, including null, counts as trial.
            ProductLicenseWrapper RuntimeLib = License as ProductLicenseWrapper;
            return RuntimeLib == null || RuntimeLib.Info.IsTrial;
        }
    }
}
