namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// Kind of resource asked of a <see cref="ResourceLocator"/> through <see cref="ResourceInfo"/>.
	/// </summary>
	public enum ResourceType
	{
		Other,
		DataFile,
		Data,
		File,
		Json,
		Xml,
		XML = Xml,
		XmlSchema,
		Image,
		Report,
		Subreport,
		MasterReport,
		ReportDefinition,
		RdlnReport,
		Library,
		LibraryReport,
		DataSource,
		SharedDataSource,
		SharedDataSet,
		StyleSheet,
		PageReportStylesheet,
	}
}
