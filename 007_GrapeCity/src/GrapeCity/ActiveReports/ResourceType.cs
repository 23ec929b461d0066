namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// The kind of resource a <see cref="ResourceLocator"/> is asked for.
	/// </summary>
	public enum ResourceType
	{
		Other,
		Report,
		MasterReport,
		Subreport,
		LibraryReport,
		Image,
		DataFile,
		SharedDataSource,
		SharedDataSet,
		StyleSheet,
		Theme,
		BarcodeFitError,
		MapLicenseBanner,
		TocLicenseBanner
	}
}
