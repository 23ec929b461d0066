using System;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GARRITO;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ActiveReportsProduct : ProductDescriptor
	{
		private static readonly Version ProductVersion = new Version(typeof(ActiveReportsProduct).Assembly.GetName().Version.Major, typeof(ActiveReportsProduct).Assembly.GetName().Version.Minor);

		private static readonly Guid ProductId = new Guid("437d0240-ba2c-4f9e-9a92-c2816f83d391");

		private static readonly string ProductName = $"ActiveReports {ProductVersion.Major}";

		public override Guid Guid => ProductId;

		public override string Name => ProductName;

		public override Version Version => ProductVersion;
	}
}
