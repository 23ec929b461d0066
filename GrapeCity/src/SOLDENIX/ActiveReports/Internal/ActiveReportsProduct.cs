/*
 * Describes the licensed product to the licensing framework through three values computed once
 * when the type initializes: a fixed GUID, a version taken from the major and minor parts of the
 * containing assembly's version, and a display name built from that major number.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.ActiveReports.Internal
{
	[SuppressMessage("Microsoft.Design", "CA1053:StaticHolderTypesShouldNotHaveConstructors", Justification = "generic specialization requires a public default constructor")]
	internal class ActiveReportsProduct : LicensedProduct
	{
		static readonly Version ProductVersion = new Version(typeof(ActiveReportsProduct).Assembly.GetName().Version.Major, typeof(ActiveReportsProduct).Assembly.GetName().Version.Minor);
		static readonly Guid ProductId = new Guid("463c4179-288c-48fe-a4df-3b609586667d");
		static readonly string ProductName = $"ActiveReports {ProductVersion.Major}";

		public override Guid Guid => ProductId;

		public override string Name => ProductName;

		public override Version Version => ProductVersion;
	}
}
