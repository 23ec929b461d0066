/*
 * Identifies the product to the licensing library through a fixed GUID, a name built from the
 * product name and major version, and a version holding only major and minor.
 */
namespace GrapeCity.ActiveReports.Internal
{
    internal class ProductIdentity : LicenseProduct
    {
        private static readonly System.Version ProductVersion = new System.Version(typeof(ProductIdentity).Assembly.GetName().Version.Major, typeof(ProductIdentity).Assembly.GetName().Version.Minor);
        private static readonly System.Guid ProductId = new System.Guid(0x437d0240, 0xba2c, 0x4f9e, 0x9a, 0x92, 0xc2, 0x81, 0x6f, 0x83, 0xd3, 0x91);
        private static readonly string ProductName = string.Format("{0} {1}", "ActiveReports", ProductVersion.Major);

        public override System.Guid Guid => ProductId;
        public override string Name => ProductName;
        public override System.Version Version => ProductVersion;
    }
}
