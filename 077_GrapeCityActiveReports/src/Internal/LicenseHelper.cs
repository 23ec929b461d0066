/*
 * Engine provider that relaxes the base flow when the entry assembly is one of the listed tool
 * assemblies. In that mode OnError and EndApplication do nothing, so GetLicense returns instead of
 * throwing. The run-time lookup also reads the design-time cache. The static checks test the
 * Engine and EnginePro flags.
 */
namespace GrapeCity.ActiveReports.Internal
{
    internal class LicenseHelper : ProductLicenseBase
    {
        internal override void EndApplication(System.ComponentModel.LicenseUsageMode mode, System.Type type, LicenseInfo license)
        {
            if (LicensingHelper.IsAppToolsLicensingMode)
                return;
            base.EndApplication(mode, type, license);
        }

        internal override void OnError(System.ComponentModel.LicenseUsageMode mode, System.Type type)
        {
            if (LicensingHelper.IsAppToolsLicensingMode)
                return;
            base.OnError(mode, type);
        }

        internal override LicenseInfo GetRunTimeLicense(System.Type type)
        {
            // In tool mode even a runtime context gets a LicenseInfo built from the design-time
            // cache, stamped with today's date and this machine's name.
            if (LicensingHelper.IsAppToolsLicensingMode)
                return base.GetDesignTimeLicense(type);

            return base.GetRunTimeLicense(type);
        }

        public static bool IsLicensed(System.ComponentModel.License license)
        {
            return license.IsLicensed(GrapeCity.Licenses.Features.Engine);
        }

        public static bool IsProLicensed(System.ComponentModel.License license)
        {
            return license.IsLicensed(GrapeCity.Licenses.Features.EnginePro);
        }

        public static bool IsTrial(System.ComponentModel.License license)
        {
            // A null licence, or one from another provider, counts as trial.
            if (license is LicenseInstance l)
                return l.Info.IsTrial;
            return true;
        }
    }
}
