namespace GrapeCity.ActiveReports.Web.Designer
{
	/// <summary>
	/// The designer backend's settings (declared nowhere: written from ConfigureExtensions and DataSourceContext, which
	/// read them; the defaults are the obsolete DesignerSettings' of the other version: the data API on, prefix "/api").
	/// </summary>
	public class ReportDesignerSettings
	{
		/// <summary>The data providers offered to the designer's data sources, before the configured ones.</summary>
		public DataProviderInfo[] DataProviders { get; set; }

		/// <summary>Whether the data source test and schema endpoints are available.</summary>
		public bool EnabledDataApi { get; set; } = true;

		/// <summary>When set, UseReportDesigner registers no viewer, and preview needs one set up elsewhere.</summary>
		public bool OmitViewerConfiguration { get; set; }

		/// <summary>The path of the designer's API.</summary>
		public string Prefix { get; set; } = "/api";
	}
}
