/*
 * Adjusts the base license provider for app-tools licensing mode and adds static feature checks.
 * When LicenseEnvironment.IsAppToolsLicensingMode is set, end-of-application and error callbacks
 * are skipped and run-time requests are answered by the design-time license; otherwise each
 * override passes straight to the base. The static checks take any License and test a feature flag
 * through the IsLicensed extension, or test whether it counts as trial.
 */
using System;
using System.ComponentModel;
using GrapeCity.Licenses;

using Features1 = GrapeCity.Licenses.Features;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class EngineLicenseProvider : ProductLicenseBase
    {
        /// <summary>
        /// Application is ending
        /// </summary>
        /// <param name="Mode"></param>
        internal override void EndApplication(LicenseUsageMode Mode, Type Type, LicenseInfo License)
        {
            if (LicenseEnvironment.IsAppToolsLicensingMode)
            {
                //ignore
                return;
            }
            base.EndApplication(Mode, Type, License);
        }

        /// <summary>
        /// Exception is occurs
        /// </summary>
        /// <param name="Mode"></param>
        internal override void OnError(LicenseUsageMode Mode, Type Type)
        {
            if (LicenseEnvironment.IsAppToolsLicensingMode)
            {
                //ignore
                return;
            }
            base.OnError(Mode, Type);
        }

        internal override LicenseInfo GetRunTimeLicense(Type Type)
        {
            if (LicenseEnvironment.IsAppToolsLicensingMode)
            {
                // In app-tools mode the base run-time lookup is never reached; the design-time
                // license for the type is returned in its place.
                return GetDesignTimeLicense(Type);
            }
            return base.GetRunTimeLicense(Type);
        }


        /// <summary>
        /// Check current license
        /// </summary>
        /// <param name="License"></param>
        /// <returns></returns>
        public static bool IsLicensed(License License)
        {
            // False unless the license is a wrapper whose info exists, is valid, is unexpired and
            // has the Engine flag; see LicenseExtensions.IsLicensed.
            return License.IsLicensed(Features1.Engine);
        }

        /// <summary>
        /// Check current license
        /// </summary>
        /// <param name="License"></param>
        /// <returns></returns>
        public static bool IsProLicensed(License License)
        {
            return License.IsLicensed(Features1.EnginePro);
        }

        /// <summary>
        /// Check current license
        /// </summary>
        /// <param name="License"></param>
        /// <returns></returns>
        public static bool IsTrial(License License)
        {
            ProductLicenseWrapper RuntimeLib = License as ProductLicenseWrapper;
            // A null license or any License that is not a ProductLicenseWrapper counts as trial,
            // so only a wrapped info with IsTrial false returns false.
            return RuntimeLib == null || RuntimeLib.Info.IsTrial;
        }
    }
}
