/*
 * Holds the fixed strings shared by the setup wizard. These are the company and product names, the
 * install folder property, and the package ids for the product and for the Visual Studio 2019 and
 * 2022 packages and loaders. Also here are the extension ids, the names of engine variables for
 * extension detection and logging, and a license manager id.
 */
namespace GrapeCity.ActiveReports.SetupWizard
{
    internal class CommonConstants
    {
        public const string CompanyName = "SOLDENIX";
        public const string VSIX2019 = "VS2019.24BD2A7E-2F2D-428A-B515-57488CC2AB23";
        public const string VSIX2022 = "VS2022.24BD2A7E-2F2D-428A-B515-57488CC2AB23";
        public const string ProductName = "ActiveReports";
        public const string PackageId = "ActiveReportsPackageId";
        public const string InstallFolder = "APPLICATIONFOLDER";
        public const string VSIX2019LoaderPackageId = "VS2019Loader";
        public const string VSIX2022LoaderPackageId = "VS2022Loader";
        public const string VS2019PackageId = "VS2019";
        public const string VS2022PackageId = "VS2022";
        public const string VSIX2019DetectionVariable = "VS2019EXISTS";
        public const string VSIX2022DetectionVariable = "VS2022EXISTS";
        public const string VSIX2019LogVariable = "VS2019LOG";
        public const string VSIX2022LogVariable = "VS2022LOG";
        public const string LicenseManagerId = "synenor";
    }
}
