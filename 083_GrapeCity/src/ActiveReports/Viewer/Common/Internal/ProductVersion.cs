/*
 * Holds the four-part assembly version and the matching three-part package version as constants.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal static class ProductVersion
	{
		public const string Version = "20.2.2.0";

		public const string PackageVersion = "20.2.2";
	}
}
