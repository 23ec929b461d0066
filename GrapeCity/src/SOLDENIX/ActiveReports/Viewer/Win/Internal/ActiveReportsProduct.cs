/*
 * Describes the licensed product to the licensing code: a fixed Guid that keys license lookups, a
 * display name built from the major version, and a version taken from this assembly.
 */
using System;
using System.Reflection;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
	internal class ActiveReportsProduct : LicensedComponentBase
	{
		private static readonly Version ProductVersion = new Version(typeof(ActiveReportsProduct).Assembly.GetName().Version.Major, typeof(ActiveReportsProduct).Assembly.GetName().Version.Minor);

		private static readonly Guid ProductId = new Guid("463c4179-288c-48fe-a4df-3b609586667d");

		private static readonly string ProductName = string.Format("ActiveReports {0}", ProductVersion.Major);

		public override Guid Guid
		{
			get
			{
				return ActiveReportsProduct.ProductId;
			}
		}

		public override string Name
		{
			get
			{
				return ActiveReportsProduct.ProductName;
			}
		}

		public override Version Version
		{
			get
			{
				return ActiveReportsProduct.ProductVersion;
			}
		}
	}
}
