/*
 * Describes the licensed product with a fixed product GUID, and a name and version built from the
 * major and minor parts of this assembly's own version.
 */
namespace GrapeCity.ActiveReports.Win.Internal
{
	internal class ActiveReportsProduct : LicenseProduct
	{
		private static readonly System.Version ProductVersion = new System.Version(typeof(ActiveReportsProduct).Assembly.GetName().Version.Major, typeof(ActiveReportsProduct).Assembly.GetName().Version.Minor);
		private static readonly System.Guid ProductId = new System.Guid("463c4179-288c-48fe-a4df-3b609586667d");
		private static readonly string ProductName = string.Format("ActiveReports {0}", ProductVersion.Major);
		
		public override System.Guid Guid
		{
			get { return ProductId; }
		}

		public override string Name
		{
			get { return ProductName; }
		}

		public override System.Version Version
		{
			get { return ProductVersion; }
		}
	}
}
