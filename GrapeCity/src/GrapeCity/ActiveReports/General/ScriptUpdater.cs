/*
 * Rewrites report script source written against the old CalroRenamics.ActiveReports names so that
 * it uses the GrapeCity.ActiveReports names, through a fixed order of plain-text and regex
 * substitutions. UpdateScript is the main path. It first turns bare ActiveReport3 and ActiveReport
 * declarations into SectionReport with the regex tables. ReplaceCalroRenamicsNames then applies
 * the minimal name table, the short data source names, the larger table completed by the static
 * constructor and a namespace catch-all, after which barcode enums and System.Drawing types are
 * moved. UpdateImplicitAssignments is a separate pass that wraps numeric Radius assignments in
 * CornersRadius constructors through RegexMatchAndReplace with a filter. Every rewrite matches
 * substrings without word boundaries, so where one name is a prefix of another the order of steps
 * decides the result.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace GrapeCity.ActiveReports.General
{
	/// <summary>
	/// EditorBrowsableState.Never hides the class from IntelliSense listings, but it stays public
	/// and callable.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public static class ScriptUpdater
	{
		/// <summary>
		/// Short data source type names; ReplaceCalroRenamicsNames turns each
		/// "DataSources.&lt;name&gt;", with the old alias in front if one is given, into the same
		/// name under GrapeCity.ActiveReports.Data.
		/// </summary>
		private static readonly IList<string> _arDataSourcesTypes = new List<string>
			{
				"ListDataSource", "OleDBDataSource", "SqlDBDataSource", "XMLDataSource"
			};

		/// <summary>
		/// Old full name to new full name, applied by MinTextualUpdate with String.Replace, which
		/// matches plain substrings. A key therefore also rewrites any longer name it starts,
		/// keeping the tail: the Line key turns CalroRenamics.ActiveReports.LineStyle into
		/// GrapeCity.ActiveReports.SectionReportModel.LineStyle. The last two keys do not start
		/// with CalroRenamics, yet through UpdateScript they only run when the guard in
		/// ReplaceCalroRenamicsNames lets this table run.
		/// </summary>
		private static readonly IDictionary<string, string> _minTextualReplace = new Dictionary<string, string>
			{
				{ "CalroRenamics.ActiveReports.Viewer.Viewer", "GrapeCity.ActiveReports.Viewer.Win.Viewer" },
				{ "CalroRenamics.ActiveReports.Viewer.HyperLinkEventArgs", "GrapeCity.ActiveReports.Viewer.Win.HyperLinkEventArgs" },
				{ "CalroRenamics.ActiveReports.Viewer.HyperLinkEventHandler", "GrapeCity.ActiveReports.Viewer.Win.HyperLinkEventHandler" },
				{ "CalroRenamics.ActiveReports.Document.Document", "GrapeCity.ActiveReports.Document.SectionDocument" },
				{ "CalroRenamics.ActiveReports.Document.Bookmark", "GrapeCity.ActiveReports.Document.Section.Bookmark" },
				{ "CalroRenamics.ActiveReports.Document.RdfFormat", "GrapeCity.ActiveReports.Document.Section.RdfFormat" },
				{ "CalroRenamics.ActiveReports.TextAlignment", "GrapeCity.ActiveReports.Document.Section.TextAlignment" },
				{ "CalroRenamics.ActiveReports.VerticalTextAlignment", "GrapeCity.ActiveReports.Document.Section.VerticalTextAlignment" },
				{ "CalroRenamics.ActiveReports.Viewer.ViewType.Normal", "GrapeCity.Viewer.Common.Model.ViewType.SinglePage" },
				{ "CalroRenamics.ActiveReports.Viewer.ViewType.ContinuousScroll", "GrapeCity.Viewer.Common.Model.ViewType.Continuous" },
				{ "CalroRenamics.ActiveReports.ActiveReport3", "GrapeCity.ActiveReports.SectionReport" },
				{ "CalroRenamics.ActiveReports.ActiveReport", "GrapeCity.ActiveReports.SectionReport" },
				{ "CalroRenamics.ActiveReports.Document.Page", "GrapeCity.ActiveReports.Document.Section.Page" },
				{ "CalroRenamics.ActiveReports.Interop.SystemPrinter", "GrapeCity.ActiveReports.SystemPrinter" },
				{ "CalroRenamics.ActiveReports.ReportException", "GrapeCity.ActiveReports.ReportException" },
				{ "CalroRenamics.ActiveReports.Export.Html.HtmlExport", "GrapeCity.ActiveReports.Export.Html.Section.HtmlExport" },
				{ "CalroRenamics.ActiveReports.Export.Html.HtmlOutputType", "GrapeCity.ActiveReports.Export.Html.Section.HtmlOutputType" },
				{ "CalroRenamics.ActiveReports.Export.Pdf.PdfExport", "GrapeCity.ActiveReports.Export.Pdf.Section.PdfExport" },
				{ "CalroRenamics.ActiveReports.Export.Pdf.PdfPermissions", "GrapeCity.ActiveReports.Export.Pdf.Section.PdfPermissions" },
				{ "CalroRenamics.ActiveReports.Export.Pdf.DisplayMode", "GrapeCity.ActiveReports.Export.Pdf.Section.DisplayMode" },
				{ "CalroRenamics.ActiveReports.Export.Rtf.RtfExport", "GrapeCity.ActiveReports.Export.Word.Section.RtfExport" },
				{ "CalroRenamics.ActiveReports.Export.Text.TextExport", "GrapeCity.ActiveReports.Export.Xml.Section.TextExport" },
				{ "CalroRenamics.ActiveReports.Export.Tiff.TiffExport", "GrapeCity.ActiveReports.Export.Image.Tiff.Section.TiffExport" },
				{ "CalroRenamics.ActiveReports.Export.Tiff.CompressionScheme", "GrapeCity.ActiveReports.Export.Image.Tiff.Section.CompressionScheme" },
				{ "CalroRenamics.ActiveReports.Export.Xls.XlsExport", "GrapeCity.ActiveReports.Export.Excel.Section.XlsExport" },
				{ "CalroRenamics.ActiveReports.Export.Xls.FileFormat", "GrapeCity.ActiveReports.Export.Excel.Section.FileFormat" },
				{ "CalroRenamics.ActiveReports.Web.WebViewer", "GrapeCity.ActiveReports.Web.WebViewer" },
				{ "CalroRenamics.ActiveReports.Web.ViewerType", "GrapeCity.ActiveReports.Web.ViewerType" },
				{ "CalroRenamics.ActiveReports.Web.OutputFormat", "GrapeCity.ActiveReports.Web.OutputFormat" },
				{ "CalroRenamics.ActiveReports.Web.Controls", "GrapeCity.ActiveReports.Web.Controls" },
				{ "CalroRenamics.ActiveReports.Web.ExportOptions", "GrapeCity.ActiveReports.Web.ExportOptions" },
				{ "CalroRenamics.ActiveReports.ARControl", "GrapeCity.ActiveReports.SectionReportModel.ARControl" },
				{ "CalroRenamics.ActiveReports.SectionType", "GrapeCity.ActiveReports.Document.Section.SectionType" },
				{ "CalroRenamics.ActiveReports.Section", "GrapeCity.ActiveReports.SectionReportModel.Section" },
				{ "CalroRenamics.ActiveReports.TextBox", "GrapeCity.ActiveReports.SectionReportModel.TextBox" },
				{ "CalroRenamics.ActiveReports.Label", "GrapeCity.ActiveReports.SectionReportModel.Label" },
				{ "CalroRenamics.ActiveReports.CheckBox", "GrapeCity.ActiveReports.SectionReportModel.CheckBox" },
				{ "CalroRenamics.ActiveReports.RichTextBox", "GrapeCity.ActiveReports.SectionReportModel.RichTextBox" },
				{ "CalroRenamics.ActiveReports.Shape", "GrapeCity.ActiveReports.SectionReportModel.Shape" },
				{ "CalroRenamics.ActiveReports.Picture", "GrapeCity.ActiveReports.SectionReportModel.Picture" },
				{ "CalroRenamics.ActiveReports.Line", "GrapeCity.ActiveReports.SectionReportModel.Line" },
				{ "CalroRenamics.ActiveReports.PageBreak", "GrapeCity.ActiveReports.SectionReportModel.PageBreak" },
				{ "CalroRenamics.ActiveReports.Barcode", "GrapeCity.ActiveReports.SectionReportModel.Barcode" },
				{ "CalroRenamics.ActiveReports.SubReport", "GrapeCity.ActiveReports.SectionReportModel.SubReport" },
				{ "CalroRenamics.ActiveReports.ChartControl", "GrapeCity.ActiveReports.SectionReportModel.ChartControl" },
				{ "CalroRenamics.ActiveReports.ReportInfo", "GrapeCity.ActiveReports.SectionReportModel.ReportInfo" },
				{ "CalroRenamics.ActiveReports.CrossSectionLine", "GrapeCity.ActiveReports.SectionReportModel.CrossSectionLine" },
				{ "CalroRenamics.ActiveReports.CrossSectionBox", "GrapeCity.ActiveReports.SectionReportModel.CrossSectionBox" },
				{ "CalroRenamics.SpreadBuilder.Style.HorzAlignments", "GrapeCity.SpreadBuilder.Style.HorzAlignments" },
				{ "CalroRenamics.SpreadBuilder.Style.VertAlignments", "GrapeCity.SpreadBuilder.Style.VertAlignments" },
				{ "CalroRenamics.SpreadBuilder.Style.BorderLineStyle", "GrapeCity.SpreadBuilder.Style.BorderLineStyle" },
				{ "CalroRenamics.SpreadBuilder.Style.BorderDiagonalStyles", "GrapeCity.SpreadBuilder.Style.BorderDiagonalStyles" },
				{ "CalroRenamics.SpreadBuilder.Style.FontUnderlineStyles", "GrapeCity.SpreadBuilder.Style.FontUnderlineStyles" },
				{ "CalroRenamics.SpreadBuilder.Style.ExcelFontUnitTest", "GrapeCity.SpreadBuilder.Style.ExcelFontUnitTest" },
				{ "CalroRenamics.SpreadBuilder.DDColumn", "GrapeCity.SpreadBuilder.DDColumn" },
				{ "CalroRenamics.SpreadBuilder.BiffVersion", "GrapeCity.SpreadBuilder.BiffVersion" },
				{ "CalroRenamics.SpreadBuilder.DDSheets", "GrapeCity.SpreadBuilder.DDSheets" },
				{ "CalroRenamics.SpreadBuilder.Printing.PageSetup", "GrapeCity.SpreadBuilder.Printing.PageSetup" },
				{ "CalroRenamics.SpreadBuilder.Printing.PagePrintOrder", "GrapeCity.SpreadBuilder.Printing.PagePrintOrder" },
				{ "CalroRenamics.SpreadBuilder.Printing.PagePrintOrientation", "GrapeCity.SpreadBuilder.Printing.PagePrintOrientation" },
				{ "CalroRenamics.SpreadBuilder.SpreadBuilderException", "GrapeCity.SpreadBuilder.SpreadBuilderException" },
				{ "CalroRenamics.SpreadBuilder.NoDDSheetsException", "GrapeCity.SpreadBuilder.NoDDSheetsException" },
				{ "CalroRenamics.SpreadBuilder.VersionNotImplementedException", "GrapeCity.SpreadBuilder.VersionNotImplementedException" },
				{ "CalroRenamics.SpreadBuilder.CompressionException", "GrapeCity.SpreadBuilder.CompressionException" },
				{ "CalroRenamics.SpreadBuilder.DDRow", "GrapeCity.SpreadBuilder.DDRow" },
				{ "CalroRenamics.SpreadBuilder.Cells.SharedStringsTestFixture", "GrapeCity.SpreadBuilder.Cells.SharedStringsTestFixture" },
				{ "CalroRenamics.SpreadBuilder.Cells.BiffCellBoolErrValues", "GrapeCity.SpreadBuilder.Cells.BiffCellBoolErrValues" },
				{ "CalroRenamics.SpreadBuilder.Cells.DDCell", "GrapeCity.SpreadBuilder.Cells.DDCell" },
				{ "CalroRenamics.SpreadBuilder.Cells.CellTypes", "GrapeCity.SpreadBuilder.Cells.CellTypes" },
				{ "CalroRenamics.SpreadBuilder.Cells.DDCells", "GrapeCity.SpreadBuilder.Cells.DDCells" },
				{ "CalroRenamics.SpreadBuilder.DDSheet", "GrapeCity.SpreadBuilder.DDSheet" },
				{ "CalroRenamics.SpreadBuilder.DDSheetNameAlreadyExistsException", "GrapeCity.SpreadBuilder.DDSheetNameAlreadyExistsException" },
				{ "CalroRenamics.SpreadBuilder.Cells.MergeArea", "GrapeCity.SpreadBuilder.Cells.MergeArea" },
				{ "CalroRenamics.SpreadBuilder.Style.XFRecordsUnitTest", "GrapeCity.SpreadBuilder.Style.XFRecordsUnitTest" },
				{ "CalroRenamics.SpreadBuilder.Style.XFRecord8TestException", "GrapeCity.SpreadBuilder.Style.XFRecord8TestException" },
				{ "CalroRenamics.SpreadBuilder.Workbook", "GrapeCity.SpreadBuilder.Workbook" },
				{ "CalroRenamics.SpreadBuilder.Imaging.ImageInfo", "GrapeCity.SpreadBuilder.Imaging.ImageInfo" },
				{ "CalroRenamics.SpreadBuilder.Imaging.LineInfo", "GrapeCity.SpreadBuilder.Imaging.LineInfo" },
				{ "CalroRenamics.SpreadBuilder.Imaging.ObjectDirection", "GrapeCity.SpreadBuilder.Imaging.ObjectDirection" },
				{ "CalroRenamics.SpreadBuilder.Imaging.SBFloatingMoveType", "GrapeCity.SpreadBuilder.Imaging.SBFloatingMoveType" },
				{ "CalroRenamics.SpreadBuilder.Imaging.ImageLineWeight", "GrapeCity.SpreadBuilder.Imaging.ImageLineWeight" },
				{ "CalroRenamics.SpreadBuilder.Imaging.ImageLineStyle", "GrapeCity.SpreadBuilder.Imaging.ImageLineStyle" },
				{ "CalroRenamics.SpreadBuilder.Imaging.LineStyles", "GrapeCity.SpreadBuilder.Imaging.LineStyles" },
				{ "CalroRenamics.SpreadBuilder.Imaging.LineArrowHeadStyles", "GrapeCity.SpreadBuilder.Imaging.LineArrowHeadStyles" },
				{ "CalroRenamics.SpreadBuilder.Imaging.LineArrowHeadWidths", "GrapeCity.SpreadBuilder.Imaging.LineArrowHeadWidths" },
				{ "CalroRenamics.SpreadBuilder.Imaging.LineArrowHeadLengths", "GrapeCity.SpreadBuilder.Imaging.LineArrowHeadLengths" },
				{ "CalroRenamics.ActiveReports.Export.Pdf.Signing.TimeStamp", "GrapeCity.ActiveReports.Export.Pdf.Section.Signing.TimeStamp" },
				{ "CalroRenamics.ActiveReports.Export.Pdf.Signing.PdfSignature", "GrapeCity.ActiveReports.Export.Pdf.Section.Signing.PdfSignature" },
				{ "CalroRenamics.ActiveReports.Export.Pdf.Signing.SignatureField", "GrapeCity.ActiveReports.Export.Pdf.Section.Signing.SignatureField" },
				{ "CalroRenamics.ActiveReports.Export.Pdf.Signing.CertificationLevel", "GrapeCity.ActiveReports.Export.Pdf.Section.Signing.CertificationLevel" },
				{ "CalroRenamics.ActiveReports.Export.Pdf.Signing.VisibilityType", "GrapeCity.ActiveReports.Export.Pdf.Section.Signing.VisibilityType" },
				{ "CalroRenamics.ActiveReports.Export.Pdf.Signing.Alignment", "GrapeCity.ActiveReports.Export.Pdf.Section.Signing.Alignment" },
				{ "CalroRenamics.ActiveReports.Export.Pdf.Signing.PdfStamp", "GrapeCity.ActiveReports.Export.Pdf.Section.Signing.PdfStamp" },
				{ "CalroRenamics.ActiveReports.Document.Annotations.Annotation", "GrapeCity.ActiveReports.Document.Section.Annotations.Annotation" },
				{ "CalroRenamics.ActiveReports.Document.Annotations.AnnotationRectangle", "GrapeCity.ActiveReports.Document.Section.Annotations.AnnotationRectangle" },
				{ "CalroRenamics.ActiveReports.Document.Annotations.ArrowDirection", "GrapeCity.ActiveReports.Document.Section.Annotations.ArrowDirection" },
				{ "CalroRenamics.ActiveReports.Document.Annotations.ImageLayout", "GrapeCity.ActiveReports.Document.Section.Annotations.ImageLayout" },
				{ "CalroRenamics.ActiveReports.Document.Annotations.HitTestPoints", "GrapeCity.ActiveReports.Document.Section.Annotations.HitTestPoints" },
				{ "CalroRenamics.ActiveReports.Document.Annotations.AnnotationCircle", "GrapeCity.ActiveReports.Document.Section.Annotations.AnnotationCircle" },
				{ "CalroRenamics.ActiveReports.Document.Annotations.AnnotationBaseText", "GrapeCity.ActiveReports.Document.Section.Annotations.AnnotationBaseText" },
				{ "CalroRenamics.ActiveReports.Document.Annotations.AnnotationText", "GrapeCity.ActiveReports.Document.Section.Annotations.AnnotationText" },
				{ "CalroRenamics.ActiveReports.Document.Annotations.AnnotationBalloon", "GrapeCity.ActiveReports.Document.Section.Annotations.AnnotationBalloon" },
				{ "CalroRenamics.ActiveReports.Document.Annotations.AnnotationArrow", "GrapeCity.ActiveReports.Document.Section.Annotations.AnnotationArrow" },
				{ "CalroRenamics.ActiveReports.Document.Annotations.AnnotationCollection", "GrapeCity.ActiveReports.Document.Section.Annotations.AnnotationCollection" },
				{ "CalroRenamics.ActiveReports.Document.Annotations.Border", "GrapeCity.ActiveReports.Document.Section.Annotations.Border" },
				{ "CalroRenamics.ActiveReports.Document.Annotations.BorderCircle", "GrapeCity.ActiveReports.Document.Section.Annotations.BorderCircle" },
				{ "CalroRenamics.ActiveReports.Document.Annotations.BorderRectangle", "GrapeCity.ActiveReports.Document.Section.Annotations.BorderRectangle" },
				{ "CalroRenamics.ActiveReports.Document.Annotations.BorderConverter", "GrapeCity.ActiveReports.Document.Section.Annotations.BorderConverter" },
				{ "CalroRenamics.ActiveReports.Document.Annotations.AnnotationLine", "GrapeCity.ActiveReports.Document.Section.Annotations.AnnotationLine" },
				{ "CalroRenamics.ActiveReports.Document.Annotations.AnnotationImage", "GrapeCity.ActiveReports.Document.Section.Annotations.AnnotationImage" },
				{ "CalroRenamics.ActiveReports.DataSources.XMLDataSource", "GrapeCity.ActiveReports.Data.XMLDataSource" },
				{ "CalroRenamics.ActiveReports.DataSources.SqlDBDataSource", "GrapeCity.ActiveReports.Data.SqlDBDataSource" },
				{ "CalroRenamics.ActiveReports.DataSources.OleDBDataSource", "GrapeCity.ActiveReports.Data.OleDBDataSource" },
				{ "CalroRenamics.ActiveReports.DataSources.ListDataSource", "GrapeCity.ActiveReports.Data.ListDataSource" },
				{ "GrapeCity.ActiveReports.Document.LoadCompletedEventHandler", "GrapeCity.ActiveReports.Core.Document.LoadCompletedEventHandler" },
				{ "DefaultFontFactory.DefaultWinFormsFont", "DefaultFontFactory.ApplicationDefaultFont" }
			};

		/// <summary>
		/// Extra names applied after the minimal table in ReplaceCalroRenamicsNames; the static
		/// constructor extends this dictionary, so keys must be unique across both.
		/// </summary>
		private static readonly IDictionary<string, string> _textualReplace = new Dictionary<string, string>
			{
				{ "CalroRenamics.ActiveReports.ActiveReport.FetchEventArgs", "GrapeCity.ActiveReports.SectionReport.FetchEventArgs" },
				{ "CalroRenamics.ActiveReports.ActiveReport3.FetchEventArgs", "GrapeCity.ActiveReports.SectionReport.FetchEventArgs" },
				{ "CalroRenamics.ActiveReports3.ActiveReport.FetchEventArgs", "GrapeCity.ActiveReports.SectionReport.FetchEventArgs" },
				{ "CalroRenamics.ActiveReports.ActiveReport.FetchEventHandler", "GrapeCity.ActiveReports.SectionReport.FetchEventHandler" },
				{ "CalroRenamics.ActiveReports.ActiveReport3.FetchEventHandler", "GrapeCity.ActiveReports.SectionReport.FetchEventHandler" },
				{ "CalroRenamics.ActiveReports3.ActiveReport.FetchEventHandler", "GrapeCity.ActiveReports.SectionReport.FetchEventHandler" },
				{ "CalroRenamics.ActiveReports.Field", "GrapeCity.ActiveReports.Data.Field" }
			};

		/// <summary>
		/// Rewrites declarations of the bare ActiveReport class. The first pattern turns "
		/// ActiveReport rpt = new ActiveReport()" into " SectionReport rpt = new SectionReport()".
		/// The second renames only the declared type, so " ActiveReport rpt = new MyReport()"
		/// becomes " SectionReport rpt = new MyReport()". The third handles VB "Dim rpt As New
		/// ActiveReport" in any letter case. The first pattern must run before the second, or "new
		/// ActiveReport()" would be left behind. Every \s+ needs at least one whitespace character,
		/// so "rpt=new" is not matched.
		/// </summary>
		public static readonly IDictionary<Regex, string> RegexToMatchAR = new Dictionary<Regex, string>
			{
				{
					new Regex("(?<PRE>[ \\f\\n\\r\\t\\v{;\\x29]+)(?<AR>ActiveReport)(?<MID>(\\s+)([a-zA-Z0-9_]+)(\\s+)(=)(\\s+)(new)(\\s+))\\k<AR>",
							  RegexOptions.Compiled), "${PRE}SectionReport${MID}SectionReport"
				},
				{
					new Regex("(?<PRE>[ \\f\\n\\r\\t\\v{;\\x29]+)(?<AR>ActiveReport)(?<NEXT>(\\s+)([a-zA-Z0-9_]+)(\\s+)(=)(\\s+)(new)(\\s+))",
							  RegexOptions.Compiled), "${PRE}SectionReport${NEXT}"
				},
				{
					new Regex("(?<PRE>(\\s+)(Dim)(\\s+)([a-zA-Z0-9_]+)(\\s+)(As)(\\s+)(New)(\\s+))(?<AR>ActiveReport)",
							  RegexOptions.IgnoreCase|RegexOptions.Compiled), "${PRE}SectionReport"
				}
			};

		/// <summary>
		/// The same three patterns for ActiveReport3, with the same results. The backreference in
		/// the first pattern requires "new ActiveReport3" after the declared name. UpdateScript
		/// applies this table before RegexToMatchAR.
		/// </summary>
		public static readonly IDictionary<Regex, string> RegexToMatchAR3 = new Dictionary<Regex, string>
			{
				{
					new Regex("(?<PRE>[ \\f\\n\\r\\t\\v{;\\x29]+)(?<AR3>ActiveReport3)(?<MID>(\\s+)([a-zA-Z0-9_]+)(\\s+)(=)(\\s+)(new)(\\s+))\\k<AR3>",
							  RegexOptions.Compiled), "${PRE}SectionReport${MID}SectionReport"
				},
				{
					new Regex("(?<PRE>[ \\f\\n\\r\\t\\v{;\\x29]+)(?<AR3>ActiveReport3)(?<NEXT>(\\s+)([a-zA-Z0-9_]+)(\\s+)(=)(\\s+)(new)(\\s+))",
							  RegexOptions.Compiled), "${PRE}SectionReport${NEXT}"
				},
				{
					new Regex("(?<PRE>(\\s+)(Dim)(\\s+)([a-zA-Z0-9_]+)(\\s+)(As)(\\s+)(New)(\\s+))(?<AR3>ActiveReport3)",
							  RegexOptions.IgnoreCase|RegexOptions.Compiled), "${PRE}SectionReport"
				}
			};

		/// <summary>
		/// Matches numeric literal assignments to a .Radius or .RoundingRadius member, with a C#
		/// pattern first and a VB pattern second. The literal's own suffix is dropped and the
		/// language's single suffix is written back, so " this.shape1.Radius = 0.5f" becomes "
		/// this.shape1.Radius = new GrapeCity.ActiveReports.Controls.CornersRadius(0.5F)". Once an
		/// assignment is rewritten, no digits follow the "=", so the VB pattern cannot rewrite it a
		/// second time.
		/// </summary>
		public static readonly IDictionary<Regex, string> RegexToMatchCornersRadiusImplicitAssignment = new Dictionary<Regex, string>
			{
				{
					new Regex("(?<PRE>([ \\f\\n\\r\\t\\v{;\\x29]+)(this\\.)*(?<FIELD>[\\S]+)(\\.Radius|\\.RoundingRadius)(\\s+)(=)(\\s+))(?<VAL>(\\d*\\.?\\d+))[Ff]?",
							  RegexOptions.Compiled), "${PRE}new GrapeCity.ActiveReports.Controls.CornersRadius(${VAL}F)"
				},
				{
					new Regex("(?<PRE>([ \\f\\n\\r\\t\\v{;\\x29]+)(Me\\.)*(?<FIELD>[\\S]+)(\\.Radius|\\.RoundingRadius)(\\s+)(=)(\\s+))(?<VAL>(\\d*\\.?\\d+))[Ff!]?",
							  RegexOptions.IgnoreCase|RegexOptions.Compiled), "${PRE}New GrapeCity.ActiveReports.Controls.CornersRadius(${VAL}!)"
				}
			};

		/// <summary>
		/// These are the bare class names that the declaration regexes rewrite, and the name they
		/// become. The patterns and replacement templates spell the names out themselves, so
		/// changing these constants does not change what gets rewritten.
		/// </summary>
		public const string AR1 = "ActiveReport";
		public const string AR3_1 = "ActiveReport3";
		public const string SECTION_REPORT = "SectionReport";

		/// <summary>
		/// Matches a chart FontInfo constructor whose second argument constructs a
		/// System.Drawing.Font. The first argument must be a dotted name made of letters, such as
		/// A.B. Group 1 ends at the inner New, so the replacement keeps everything up to it and
		/// swaps only the font type, collapsing the whitespace before that type to one space.
		/// </summary>
		private static readonly Regex fontPattern = new Regex(
			"(New\\s+GrapeCity\\.ActiveReports\\.Chart\\.FontInfo\\s*\\(\\s*([A-Za-z]+(\\.[A-Za-z]+)+)\\s*,\\s*(New))(\\s+)(System\\.Drawing\\.Font)",
			RegexOptions.IgnoreCase|RegexOptions.Compiled);

		/// <summary>
		/// Matches a chart Graphics.Backdrop or BackdropItem constructor whose fifth argument
		/// starts with System.Drawing.Drawing2D.HatchStyle. The first four arguments must each be a
		/// dotted name made of letters. Group 1 ends at the fourth comma, so only the type name is
		/// replaced and a member after it, such as .Cross, is kept.
		/// </summary>
		private static readonly Regex hathStylePattern = new Regex(
			"(New\\s*GrapeCity\\.ActiveReports\\.Chart\\.((Graphics\\.Backdrop)|(BackdropItem))\\s*\\(\\s*([A-Za-z]+(\\.[A-Za-z]+)+)\\s*,\\s*([A-Za-z]+(\\.[A-Za-z]+)+)\\s*,\\s*([A-Za-z]+(\\.[A-Za-z]+)+)\\s*,\\s*([A-Za-z]+(\\.[A-Za-z]+)+)\\s*,)\\s*(System\\.Drawing\\.Drawing2D\\.HatchStyle)",
			RegexOptions.IgnoreCase|RegexOptions.Compiled);

		/// <summary>
		/// Matches a chart Drawing.Font constructor whose third argument starts with
		/// System.Drawing.FontStyle; the second argument must be letters and digits only, such as
		/// 10F. Given new GrapeCity.ActiveReports.Chart.Drawing.Font("Arial", 10F,
		/// System.Drawing.FontStyle.Bold), group 1 keeps the text through the second comma and the
		/// type becomes GrapeCity.ActiveReports.Chart.Drawing.FontStyle.
		/// </summary>
		private static readonly Regex fontStylePattern = new Regex(
			"(new\\s*GrapeCity\\.ActiveReports\\.Chart\\.Drawing\\.Font\\s*\\(\\s*(.*?),\\s*[A-Za-z0-9]+\\s*,)(\\s*)(System\\.Drawing\\.FontStyle)",
			RegexOptions.IgnoreCase|RegexOptions.Compiled);

		/// <summary>
		/// Runs once, at type initialization, before any method of the class can run.
		/// Dictionary.Add throws on a repeated key, which would surface as a
		/// TypeInitializationException whenever ScriptUpdater is used. A key that also appears in
		/// _minTextualReplace does not throw, because that table is a separate dictionary.
		/// </summary>
		static ScriptUpdater()
		{
			// These names move to SectionReportModel. Where one name is a prefix of another here,
			// as with Line and LineStyle or Shape and ShapeType, both names map to the same
			// namespace, so the shorter key rewriting the longer name gives the same text.
			string[] arSectionReportModel = { "Detail", "GroupFooter", "GroupHeader", "PageFooter", "PageHeader", "ReportFooter", "ReportHeader", "ARControl", "Barcode", "ChartControl", "CheckBox", "CrossSectionBox", "CrossSectionLine", "CrossSectionPosition", "CustomControl", "Label", "Line", "OleObject", "PageBreak", "Picture", "ReportInfo", "RichTextBox", "Shape", "SubReport", "TextBox", "Parameter", "ColumnDirection", "GroupKeepTogether", "RepeatStyle", "NewPage", "NewColumn","ARControlEventArgs", "IPersistSection","ARControlEventHandler", "SummaryType", "SummaryFunc", "SummaryRunning", "BarCodeCaptionPosition", "BarCodeStyle", "BarCodeDirection", "Code49Options","PDF417Options","QRCodeOptions","QRCodeErrorLevel","QRCodeModel","QRCodeMask","PDF417Type","Code128Options", "RssExpandedStackedOptions","ImageTypes","ControlCollection","PictureAlignment","SizeModes","RichTextType","LineStyle","ShapeType","Style" };
			string[] arSection = { "SectionType", "TextAlignment", "VerticalTextAlignment", "TextJustify", "PageOrientation" };
			foreach (string a in arSectionReportModel)
			{
				_textualReplace.Add("CalroRenamics.ActiveReports." + a, "GrapeCity.ActiveReports.SectionReportModel." + a);
			}
			foreach (string a in arSection)
			{
				_textualReplace.Add("CalroRenamics.ActiveReports." + a, "GrapeCity.ActiveReports.Document.Section." + a);
				// Both the root namespace and the Document namespace forms map to
				// Document.Section, e.g. "CalroRenamics.ActiveReports.Document.PageOrientation"
				// becomes "GrapeCity.ActiveReports.Document.Section.PageOrientation".
				_textualReplace.Add("CalroRenamics.ActiveReports.Document." + a, "GrapeCity.ActiveReports.Document.Section." + a);
			}
		}

		/// <summary>
		/// Converts the script to match GrapeCity.ActiveReports v3.0 which doesn’t have ActiveReport class.
		/// </summary>
		/// <param name="code">The script.</param>
		/// <returns>The converted script.</returns>
		public static string MinTextualUpdate(string code)
		{
			// Null aliases take the unaliased branch, the same as empty ones. code must not be
			// null, because calling Replace on it throws NullReferenceException.
			return MinTextualUpdate(code,null,null);
		}

		/// <summary>
		/// A missing alias interpolates as nothing. For example, old null and new "global::" turn
		/// "CalroRenamics.ActiveReports.Label" into
		/// "global::GrapeCity.ActiveReports.SectionReportModel.Label".
		/// </summary>
		public static string MinTextualUpdate(string code, string oldAssemblyAlias, string newAssemblyAlias)
		{
			// Both aliases empty means a plain textual replace. If either alias is set, only
			// occurrences prefixed by the old alias are rewritten, e.g. with old "global::" and
			// new "global::", "global::CalroRenamics.ActiveReports.Label" becomes
			// "global::GrapeCity.ActiveReports.SectionReportModel.Label".
			if (string.IsNullOrEmpty(oldAssemblyAlias) && string.IsNullOrEmpty(newAssemblyAlias))
			{
				// Each key is replaced in the output of the earlier replacements, so earlier
				// entries take precedence where keys overlap.
				foreach (KeyValuePair<string, string> pair in _minTextualReplace)
				{
					code = code.Replace(pair.Key, pair.Value);
				}
			}
			else
			{
				foreach (KeyValuePair<string, string> pair in _minTextualReplace)
				{
					// The old alias and the key must appear together; a key without the old alias
					// in front is left as it is.
					code = code.Replace($"{oldAssemblyAlias}{pair.Key}", $"{newAssemblyAlias}{pair.Value}");
				}
			}
			return code;
		}

		public static string ReplaceCalroRenamicsNames(string code)
		{
			// Empty aliases select the unaliased branches, so old names are rewritten wherever
			// they appear.
			return ReplaceCalroRenamicsNames(code, string.Empty, string.Empty);
		}

		private static string ReplaceBarcodeEnumNamespace(string input)
		{
			// Plain substring replace, so every name under GrapeCity.ActiveReports.Options moves,
			// including names that the catch-all in ReplaceCalroRenamicsNames produced from old
			// CalroRenamics.ActiveReports.Options names.
			return input.Replace("GrapeCity.ActiveReports.Options", "GrapeCity.ActiveReports.BarCodes");
		}

		//takes script function builder string as input and returns the string with following types replaced
		//System.Drawing.Font
		//System.Drawing.Drawing2D.HatchStyle
		//System.Drawing.Printing.PaperSourceKind, PaperKind, Duplex types to
		//GrapeCity.ActiveReports.Printing
		private static string ReplaceGDIDependentTypes(string input)
		{
			// Must run before the generic System.Drawing.Font replacement further down. That
			// replacement would turn the font inside a chart FontInfo into the Document font type
			// and leave nothing for this pattern to match.
			input=fontPattern.Replace(input , match => $"{match.Groups[1].Value} GrapeCity.ActiveReports.Chart.Drawing.Font");
			// Runs after fontPattern, so a constructor it has just rewritten to Chart.Drawing.Font
			// can also have its FontStyle argument moved. It also runs before the
			// System.Drawing.Font replacement, whose substring match would otherwise consume
			// System.Drawing.FontStyle.
			input = fontStylePattern.Replace(input, match => $"{match.Groups[1].Value} GrapeCity.ActiveReports.Chart.Drawing.FontStyle");
			// Only a HatchStyle inside a chart backdrop constructor moves; this method rewrites no
			// other HatchStyle.
			input = hathStylePattern.Replace(input, match => $"{match.Groups[1].Value} GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle");
			// Old CalroRenamics.ActiveReports.Extensibility.Printing names reach this form through
			// the catch-all that UpdateScript runs first. They end in the same Printing namespace
			// that the paper types below are moved to.
			input = input.Replace("GrapeCity.ActiveReports.Extensibility.Printing", "GrapeCity.ActiveReports.Printing");
			// The check looks for "PageSettings." anywhere in the script. One occurrence is enough
			// to move all three paper and duplex types everywhere in it.
			if (input.Contains("PageSettings."))
			{
				input =input.Replace("System.Drawing.Printing.PaperSourceKind", "GrapeCity.ActiveReports.Printing.PaperSourceKind");
				input = input.Replace("System.Drawing.Printing.PaperKind", "GrapeCity.ActiveReports.Printing.PaperKind");
				input = input.Replace("System.Drawing.Printing.Duplex", "GrapeCity.ActiveReports.Printing.Duplex");
			}

			// Plain substring replace, so it also turns System.Drawing.FontStyle into
			// GrapeCity.ActiveReports.Document.Drawing.FontStyle, the same name that the FontStyle
			// replacement below writes.
			input = input.Replace("System.Drawing.Font", "GrapeCity.ActiveReports.Document.Drawing.Font");
			input = input.Replace("System.Drawing.Image", "GrapeCity.ActiveReports.Document.Drawing.Image");
			input = input.Replace("System.Drawing.FontStyle", "GrapeCity.ActiveReports.Document.Drawing.FontStyle");
			input = input.Replace("System.Drawing.GraphicsUnit", "GrapeCity.ActiveReports.Document.Drawing.GraphicsUnit");
			input = input.Replace("System.Drawing.StringAlignment", "GrapeCity.ActiveReports.SectionReportModel.StringAlignment");
			input = input.Replace("System.Drawing.ContentAlignment", "GrapeCity.ActiveReports.SectionReportModel.ContentAlignment");

			return input;
		}

		/// <summary>
		/// Converts the script to match GrapeCity.ActiveReports v3.0 with all CalroRenamics.ActiveReports.* names replaced.
		/// </summary>
		/// <param name="code">The script.</param>
		/// <returns>The converted script.</returns>
		public static string ReplaceCalroRenamicsNames(string code, string oldAssemblyAlias, string newAssemblyAlias)
		{
			// Null comes back as null. A script with neither old namespace text nor a
			// "DataSources." reference comes back unchanged, and so do the entries of the minimal
			// table that do not start with CalroRenamics. The guard looks at the bare text,
			// whatever the aliases are.
			if (code != null && (code.Contains("CalroRenamics.ActiveReports.") || code.Contains("DataSources.")))
			{
				// The minimal table runs first. Its longer keys such as
				// CalroRenamics.ActiveReports.ActiveReport3 come before
				// CalroRenamics.ActiveReports.ActiveReport, so the shorter key does not consume the
				// prefix of the longer one.
				code = MinTextualUpdate(code, oldAssemblyAlias, newAssemblyAlias);
				foreach (string t in _arDataSourcesTypes)
				{
					// With empty aliases, "DataSources.XMLDataSource" also matches inside the
					// already rewritten "CalroRenamics.ActiveReports.DataSources.XMLDataSource"
					// only if the minimal table left it; the minimal table rewrites those first,
					// so this handles the short unqualified form, e.g.
					// "DataSources.ListDataSource" becomes
					// "GrapeCity.ActiveReports.Data.ListDataSource".
					string k = $"{oldAssemblyAlias}DataSources.{t}";
					code = code.Replace(k, $"{newAssemblyAlias}GrapeCity.ActiveReports.Data.{t}");
				}
				if (string.IsNullOrEmpty(oldAssemblyAlias) && string.IsNullOrEmpty(newAssemblyAlias))
				{
					foreach (KeyValuePair<string, string> pair in _textualReplace)
					{
						code = code.Replace(pair.Key, pair.Value);
					}
				}
				else
				{
					foreach (KeyValuePair<string, string> pair in _textualReplace)
					{
						code = code.Replace($"{oldAssemblyAlias}{pair.Key}", $"{newAssemblyAlias}{pair.Value}");
					}
				}
				// Old report class names still present here map to SectionReport. If they reached
				// the catch-all, they would become GrapeCity.ActiveReports.ActiveReport or
				// ActiveReport3 instead.
				code = code.Replace($"{oldAssemblyAlias}{"CalroRenamics.ActiveReports.ActiveReport"}", $"{newAssemblyAlias}GrapeCity.ActiveReports.SectionReport");
				code = code.Replace(
					$"{oldAssemblyAlias}{"CalroRenamics.ActiveReports.ActiveReport3"}",
					$"{newAssemblyAlias}GrapeCity.ActiveReports.SectionReport");
				code = code.Replace(
					$"{oldAssemblyAlias}{"CalroRenamics.ActiveReports.SectionReportModel.Section"}",
					$"{newAssemblyAlias}GrapeCity.ActiveReports.SectionReportModel.Section");
				// Catch-all for any CalroRenamics.ActiveReports name still left; it must stay last,
				// or it would turn old names into GrapeCity.ActiveReports.X before the specific
				// tables could map them to their new namespaces.
				code = code.Replace($"{oldAssemblyAlias}CalroRenamics.ActiveReports.", $"{newAssemblyAlias}GrapeCity.ActiveReports.");
			}

			return code;
		}

		public static string UpdateScript(string code)
		{
			return UpdateScript(code, string.Empty, string.Empty);
		}

		/// <summary>
		/// Converts the script to match Grapecity.ActiveReports v3.0. See MinTextualUpdate and ReplaceCalroRenamicsNames methods for more info on conversions.
		/// </summary>
		/// <param name="code">The script.</param>
		/// <returns>The converted script.</returns>
		public static string UpdateScript(string code, string oldAssemblyAlias, string newAssemblyAlias)
		{
			// Null and empty scripts are returned as given, so no later step sees null.
			if (string.IsNullOrEmpty(code))
			{
				return code;
			}
			// ActiveReport3 goes first because the VB pattern in RegexToMatchAR has nothing after
			// "ActiveReport". Run earlier, it would turn " Dim r As New ActiveReport3" into " Dim
			// r As New SectionReport3".
			code = RegexMatchAndReplace(code, RegexToMatchAR3);
			code = RegexMatchAndReplace(code, RegexToMatchAR);
			// The alias arguments of this overload are passed on to the name replacement. Names
			// are rewritten after the declaration regexes so the bare "ActiveReport" forms are
			// already "SectionReport".
			code=ReplaceCalroRenamicsNames(code, oldAssemblyAlias, newAssemblyAlias);

			// Runs after name replacement so barcode option enums moved from
			// CalroRenamics.ActiveReports.Options to GrapeCity.ActiveReports.Options are then moved
			// on to GrapeCity.ActiveReports.BarCodes.
			code = ReplaceBarcodeEnumNamespace(code);
			// Runs last because its patterns and replacements look only for GrapeCity forms, such
			// as GrapeCity.ActiveReports.Chart, which the catch-all produces from old names. It
			// runs on every non-empty script, even when the name replacement was skipped.
			code = ReplaceGDIDependentTypes(code);
			return code;
		}

		/// <summary>
		/// <para>Converts the script to match Grapecity.ActiveReports v3.0 implicit assignments.</para>
		/// <para>Currently only supported for 'CornersRadius' type.</para>
		/// </summary>
		/// <param name="code">The text.</param>
		/// <returns>The sample of converted script:</returns>
		/// try
		///	{
		///		Me.Picture2.RoundingRadius = 10F
		///	}
		///	catch
		///	{ }
		/// ==> 
		/// try
		///	{
		///		Me.Picture2.RoundingRadius = New GrapeCity.ActiveReports.Controls.CornersRadius(10!)
		///	}
		///	catch
		///	{ }
		public static string UpdateImplicitAssignments(string code)
		{
			// Null or empty input is returned as given. UpdateScript does not call this pass.
			if (string.IsNullOrEmpty(code))
			{
				return code;
			}

			// Each regex result is kept only when the filter accepts it; a refused match is left
			// as written.
			code = RegexMatchAndReplace(code, RegexToMatchCornersRadiusImplicitAssignment, a =>
			{
				if (!a.Success)
				{
					return false;
				}

				var fieldGroup = a.Groups["FIELD"];
				// The prefix checks make each pattern refuse text qualified for the other
				// language. The C# pattern, run on " Me.Picture2.RoundingRadius = 10F", captures
				// FIELD "Me.Picture2" and is refused. The VB pattern then strips "Me." itself and
				// writes the New ...CornersRadius(10!) form shown above. Which FIELD values count
				// as identifiers is decided by IdentifierValidator.
				if (fieldGroup != null && !string.IsNullOrEmpty(fieldGroup.Value) &&
					!fieldGroup.Value.StartsWith("this.") && !fieldGroup.Value.StartsWith("Me.", StringComparison.CurrentCultureIgnoreCase) && GrapeCity.ActiveReports.Internal.IdentifierValidator.IsValidLanguageIndependentIdentifier(fieldGroup.Value))
				{
					return true;
				}

				return false;
			});

			return code;
		}

		/// <summary>
		/// Applies each regex in the dictionary's enumeration order, each one to the output of the
		/// previous one. All matches of one regex are found on the string as it stood before that
		/// regex's own replacements. With a null condition, every match is applied.
		/// </summary>
		public static string RegexMatchAndReplace(string code, IDictionary<Regex, string> regexes, Func<Match, bool> condition = null)
		{
			foreach (KeyValuePair<Regex, string> pair in regexes)
			{
				foreach (Match match in pair.Key.Matches(code))
				{
					if (condition == null || condition(match))
					{
						// Replace rewrites every occurrence of the matched text, not only this
						// match's position, so a later match with the same text finds nothing
						// left. Result expands the ${name} references against this match's groups.
						code = code.Replace(match.Value, match.Result(pair.Value));
					}
				}
			}
			return code;
		}
	}
}
