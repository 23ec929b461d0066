/*
 * Holds the assembly version and the shorter package version as constants.
 */
using System;

namespace GrapeCity.ActiveReports.Export.Image.Internal
{
	internal static class VersionInfo
	{
		public const string Version = "20.2.1.0";

		public const string PackageVersion = "20.2.1";
	}
}
