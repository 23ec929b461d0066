namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of Report, as the report serializers map it.
	/// </summary>
	public class Report
	{
		public string Author { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.BodySection Body { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.CodeClass[] Classes { get; set; }
		public string Code { get; set; }
		public string[] CodeModules { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.CollateBy? CollateBy { get; set; }
		public bool? ConsumeContainerWhitespace { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.CustomPropertyDefinitionCollection CustomProperties { get; set; }
		public string DataElementName { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.DataElementStyle? DataElementStyle { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.DataSet[] DataSets { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.DataSource[] DataSources { get; set; }
		public string Description { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.DocumentMap DocumentMap { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.EmbeddedImage[] EmbeddedImages { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.FixedPage FixedPage { get; set; }
		public global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Language { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.Layer[] Layers { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.PagesLayoutOrder LayoutOrder { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.PartsLibraryReference[] Libraries { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.LocalizationResource[] LocalizationResources { get; set; }
		public string Name { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.Page Page { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.PageSection PageFooter { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.PageSection PageHeader { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.ReportParameter[] ReportParameters { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.ReportPart[] ReportParts { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Json.Design.ReportSection[] ReportSections { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.ReportSlicer[] ReportSlicers { get; set; }
		public int? StartPageNumber { get; set; }
		public string ThemeUri { get; set; }
		public string[] Themes { get; set; }
		public global::GrapeCity.ActiveReports.Rdl.Tools.ReportUpgrade.TransformationInfoEntry[] TransformationInfo { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.Length? Width { get; set; }
	}
}
