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
		TocLicenseBanner,
		// Asked for by the data layer and the section report's data sources.
		Data,
		File,
		Json,
		Xml,
		XML = Xml,
		XmlSchema,
		ReportDefinition,
		RdlnReport,
		Library,
		DataSource,
		PageReportStylesheet,
		// Asked for by the web viewer's report and resource providers (029).
		RdlDocument,
		Drillthrough,
		Parameter,
		HtmlViewer
	}
}
