namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
	internal static class VersionInfo
	{
		#region Constantes publicas

		/// <summary>
		/// Four-part assembly form. PackageVersion is the same number without its last part.
		/// </summary>
		public const string Version = "20.2.1.0";
		public const string PackageVersion = "20.2.1";

		#endregion Constantes publicas
	}
}
