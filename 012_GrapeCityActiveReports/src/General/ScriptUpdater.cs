/*
 * Rewrites report script text so that names from the old CalroRenamics.ActiveReports API refer to
 * the current GrapeCity.ActiveReports types, using only string replacement and regular
 * expressions. UpdateScript is the main path. It first retypes ActiveReport3 declarations and then
 * ActiveReport declarations to SectionReport through the regex tables. It then runs
 * ReplaceCalroRenamicsNames, which applies the two dictionaries and a final prefix swap, then
 * renames the barcode options namespace, and last maps System.Drawing and printing types.
 * UpdateImplicitAssignments is a separate pass for radius literals, hosting calls and
 * UseCompression statements. All tables are static and shared by every call, the static
 * constructor fills the dictionaries before first use, and several steps only work because an
 * earlier step has already written or left the text they match.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.ComponentModel;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.General
{
	/// <summary>
	/// Utility for updating report script code to the current ActiveReports API.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class ScriptUpdater
	{
		/// <summary>
		/// Short data source names that ReplaceCalroRenamicsNames turns into
		/// "DataSources.&lt;name&gt;" keys, so that names qualified only by DataSources, without
		/// the full old prefix, also move to the Data namespace.
		/// </summary>
		private static readonly IList<string> _arDataSourcesTypes = new[]
		{
			"ListDataSource",
			"OleDBDataSource",
			"SqlDBDataSource",
			"XMLDataSource"
		};

		/// <summary>
		/// Hosting call renames. The static constructor copies these pairs into _minTextualReplace,
		/// and UpdateImplicitAssignments also applies them directly, so they take effect on both
		/// paths. Each key ends with the opening parenthesis so that only call sites match:
		/// services.AddReporting(...) becomes services.AddReportViewer(...).
		/// </summary>
		private static readonly IDictionary<string, string> _ar19AspNetCoreReplace = new Dictionary<string, string>
		{
			{ ".AddReporting(", ".AddReportViewer(" },
			{ ".UseReporting(", ".UseReportViewer(" },
		};

		/// <summary>
		/// Full-name map applied with plain string.Replace, so a key also rewrites any longer name
		/// that begins with it. For example, the ActiveReport entry would turn
		/// CalroRenamics.ActiveReports.ActiveReportX into GrapeCity.ActiveReports.SectionReportX.
		/// Keys must stay unique, because the static constructor adds more entries with
		/// Dictionary.Add, which throws on a duplicate and would fail type initialization.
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

			{ "CalroRenamics.ActiveReports.Export.Pdf.Signing.TimeStamp" , "GrapeCity.ActiveReports.Export.Pdf.Section.Signing.TimeStamp" },
			{ "CalroRenamics.ActiveReports.Export.Pdf.Signing.PdfSignature" , "GrapeCity.ActiveReports.Export.Pdf.Section.Signing.PdfSignature" },
			{ "CalroRenamics.ActiveReports.Export.Pdf.Signing.SignatureField" , "GrapeCity.ActiveReports.Export.Pdf.Section.Signing.SignatureField" },
			{ "CalroRenamics.ActiveReports.Export.Pdf.Signing.CertificationLevel" , "GrapeCity.ActiveReports.Export.Pdf.Section.Signing.CertificationLevel" },
			{ "CalroRenamics.ActiveReports.Export.Pdf.Signing.VisibilityType" , "GrapeCity.ActiveReports.Export.Pdf.Section.Signing.VisibilityType" },
			{ "CalroRenamics.ActiveReports.Export.Pdf.Signing.Alignment" , "GrapeCity.ActiveReports.Export.Pdf.Section.Signing.Alignment" },
			{ "CalroRenamics.ActiveReports.Export.Pdf.Signing.PdfStamp" , "GrapeCity.ActiveReports.Export.Pdf.Section.Signing.PdfStamp" },

			{ "CalroRenamics.ActiveReports.Document.Annotations.Annotation" , "GrapeCity.ActiveReports.Document.Section.Annotations.Annotation" },
			{ "CalroRenamics.ActiveReports.Document.Annotations.AnnotationRectangle" , "GrapeCity.ActiveReports.Document.Section.Annotations.AnnotationRectangle" },
			{ "CalroRenamics.ActiveReports.Document.Annotations.ArrowDirection" , "GrapeCity.ActiveReports.Document.Section.Annotations.ArrowDirection" },
			{ "CalroRenamics.ActiveReports.Document.Annotations.ImageLayout" , "GrapeCity.ActiveReports.Document.Section.Annotations.ImageLayout" },
			{ "CalroRenamics.ActiveReports.Document.Annotations.HitTestPoints" , "GrapeCity.ActiveReports.Document.Section.Annotations.HitTestPoints" },
			{ "CalroRenamics.ActiveReports.Document.Annotations.AnnotationCircle" , "GrapeCity.ActiveReports.Document.Section.Annotations.AnnotationCircle" },
			{ "CalroRenamics.ActiveReports.Document.Annotations.AnnotationBaseText" , "GrapeCity.ActiveReports.Document.Section.Annotations.AnnotationBaseText" },
			{ "CalroRenamics.ActiveReports.Document.Annotations.AnnotationText" , "GrapeCity.ActiveReports.Document.Section.Annotations.AnnotationText" },
			{ "CalroRenamics.ActiveReports.Document.Annotations.AnnotationBalloon" , "GrapeCity.ActiveReports.Document.Section.Annotations.AnnotationBalloon" },
			{ "CalroRenamics.ActiveReports.Document.Annotations.AnnotationArrow" , "GrapeCity.ActiveReports.Document.Section.Annotations.AnnotationArrow" },
			{ "CalroRenamics.ActiveReports.Document.Annotations.AnnotationCollection" , "GrapeCity.ActiveReports.Document.Section.Annotations.AnnotationCollection" },
			{ "CalroRenamics.ActiveReports.Document.Annotations.Border" , "GrapeCity.ActiveReports.Document.Section.Annotations.Border" },
			{ "CalroRenamics.ActiveReports.Document.Annotations.BorderCircle" , "GrapeCity.ActiveReports.Document.Section.Annotations.BorderCircle" },
			{ "CalroRenamics.ActiveReports.Document.Annotations.BorderRectangle" , "GrapeCity.ActiveReports.Document.Section.Annotations.BorderRectangle" },
			{ "CalroRenamics.ActiveReports.Document.Annotations.BorderConverter" , "GrapeCity.ActiveReports.Document.Section.Annotations.BorderConverter" },
			{ "CalroRenamics.ActiveReports.Document.Annotations.AnnotationLine" , "GrapeCity.ActiveReports.Document.Section.Annotations.AnnotationLine" },
			{ "CalroRenamics.ActiveReports.Document.Annotations.AnnotationImage" , "GrapeCity.ActiveReports.Document.Section.Annotations.AnnotationImage" },

			{ "CalroRenamics.ActiveReports.DataSources.XMLDataSource" , "GrapeCity.ActiveReports.Data.XMLDataSource" },
			{ "CalroRenamics.ActiveReports.DataSources.SqlDBDataSource" , "GrapeCity.ActiveReports.Data.SqlDBDataSource" },
			{ "CalroRenamics.ActiveReports.DataSources.OleDBDataSource" , "GrapeCity.ActiveReports.Data.OleDBDataSource" },
			{ "CalroRenamics.ActiveReports.DataSources.ListDataSource" , "GrapeCity.ActiveReports.Data.ListDataSource" },

			{ "GrapeCity.ActiveReports.Document.LoadCompletedEventHandler", "GrapeCity.ActiveReports.Core.Document.LoadCompletedEventHandler" },
			{ "DefaultFontFactory.DefaultWinFormsFont", "DefaultFontFactory.ApplicationDefaultFont" },
			{ "DefaultFontFactory.GetDefaultWinFormsFont", "DefaultFontFactory.GetApplicationDefaultFont" },
			{ "DefaultFontFactory.SetDefaultWinFormsFont", "DefaultFontFactory.SetApplicationDefaultFont" },
		};

		/// <summary>
		/// Second name map, applied by ReplaceCalroRenamicsNames after MinTextualUpdate. The static
		/// constructor extends it with generated SectionReportModel and Document.Section entries.
		/// The fetch entries list three old spellings each, and all three map to one SectionReport
		/// name.
		/// </summary>
		private static readonly IDictionary<string, string> _textualReplace = new Dictionary<string, string>
		{
			{ "CalroRenamics.ActiveReports.ActiveReport.FetchEventArgs", "GrapeCity.ActiveReports.SectionReport.FetchEventArgs" },
			{ "CalroRenamics.ActiveReports.ActiveReport3.FetchEventArgs", "GrapeCity.ActiveReports.SectionReport.FetchEventArgs" },
			{ "CalroRenamics.ActiveReports3.ActiveReport.FetchEventArgs", "GrapeCity.ActiveReports.SectionReport.FetchEventArgs" },
			{ "CalroRenamics.ActiveReports.ActiveReport.FetchEventHandler", "GrapeCity.ActiveReports.SectionReport.FetchEventHandler" },
			{ "CalroRenamics.ActiveReports.ActiveReport3.FetchEventHandler", "GrapeCity.ActiveReports.SectionReport.FetchEventHandler" },
			{ "CalroRenamics.ActiveReports3.ActiveReport.FetchEventHandler", "GrapeCity.ActiveReports.SectionReport.FetchEventHandler" },
			{ "CalroRenamics.ActiveReports.Field", "GrapeCity.ActiveReports.Data.Field" },
		};
        /// <summary>
        /// Retypes ActiveReport variable declarations to SectionReport. The first pattern handles
        /// an initializer that constructs the same type: "\n  ActiveReport rpt = new
        /// ActiveReport();" becomes "\n  SectionReport rpt = new SectionReport();", and \b stops a
        /// match on a longer class name. The second retypes only the declared type, so
        /// "ActiveReport rpt = new MyReport()" keeps MyReport. The third is the case-insensitive VB
        /// form "Dim rpt As New ActiveReport". Whitespace is required around =, so "rpt=new" is not
        /// changed.
        /// </summary>
        public static readonly IDictionary<Regex, string> RegexToMatchAR = new Dictionary<Regex, string>()
        {
            {
                new Regex(@"(?<PRE>[ \f\n\r\t\v{;\x29]+)(?<AR>ActiveReport)(?<MID>(\s+)([a-zA-Z0-9_]+)(\s+)(=)(\s+)(new)(\s+))\k<AR>\b", RegexOptions.Compiled),
                "${PRE}SectionReport${MID}SectionReport"
            },
            {
                new Regex(@"(?<PRE>[ \f\n\r\t\v{;\x29]+)(?<AR>ActiveReport)(?<NEXT>(\s+)([a-zA-Z0-9_]+)(\s+)(=)(\s+)(new)(\s+))", RegexOptions.Compiled),
                "${PRE}SectionReport${NEXT}"
            },

            {
                new Regex(@"(?<PRE>(\s+)(Dim)(\s+)([a-zA-Z0-9_]+)(\s+)(As)(\s+)(New)(\s+))(?<AR>ActiveReport)", RegexOptions.IgnoreCase | RegexOptions.Compiled),
                "${PRE}SectionReport"
            },
        };
        /// <summary>
        /// The same three patterns for ActiveReport3. UpdateScript applies this table before
        /// RegexToMatchAR because the VB pattern there has no word boundary after ActiveReport. Run
        /// first, it would turn "As New ActiveReport3" into "As New SectionReport3".
        /// </summary>
        public static readonly IDictionary<Regex, string> RegexToMatchAR3 = new Dictionary<Regex, string>()
        {
            {
                new Regex(@"(?<PRE>[ \f\n\r\t\v{;\x29]+)(?<AR3>ActiveReport3)(?<MID>(\s+)([a-zA-Z0-9_]+)(\s+)(=)(\s+)(new)(\s+))\k<AR3>\b", RegexOptions.Compiled),
                "${PRE}SectionReport${MID}SectionReport"
            },
            {
                new Regex(@"(?<PRE>[ \f\n\r\t\v{;\x29]+)(?<AR3>ActiveReport3)(?<NEXT>(\s+)([a-zA-Z0-9_]+)(\s+)(=)(\s+)(new)(\s+))", RegexOptions.Compiled),
                "${PRE}SectionReport${NEXT}"
            },

            {
                new Regex(@"(?<PRE>(\s+)(Dim)(\s+)([a-zA-Z0-9_]+)(\s+)(As)(\s+)(New)(\s+))(?<AR3>ActiveReport3)", RegexOptions.IgnoreCase | RegexOptions.Compiled),
                "${PRE}SectionReport"
            },
        };

        /// <summary>
        /// Wraps a numeric literal assigned to Radius or RoundingRadius in a CornersRadius
        /// construction, in C# form first and then case-insensitive VB form. For example, "
        /// shape1.Radius = 10F" becomes " shape1.Radius = new
        /// GrapeCity.ActiveReports.Controls.CornersRadius(10F)": VAL captures 10, and the optional
        /// F or ! suffix is dropped and written again. Once rewritten, the value starts with new
        /// rather than a digit, so neither pattern matches it a second time.
        /// </summary>
        public static readonly IDictionary<Regex, string> RegexToMatchCornersRadiusImplicitAssignment = new Dictionary<Regex, string>()
        {
            {
                new Regex(@"(?<PRE>([ \f\n\r\t\v{;\x29]+)(this\.)*(?<FIELD>[\S]+)(\.Radius|\.RoundingRadius)(\s+)(=)(\s+))(?<VAL>(\d*\.?\d+))[Ff!]?", RegexOptions.Compiled),
                "${PRE}new GrapeCity.ActiveReports.Controls.CornersRadius(${VAL}F)"
            },
            {
                new Regex(@"(?<PRE>([ \f\n\r\t\v{;\x29]+)(Me\.)*(?<FIELD>[\S]+)(\.Radius|\.RoundingRadius)(\s+)(=)(\s+))(?<VAL>(\d*\.?\d+))[Ff!]?", RegexOptions.IgnoreCase | RegexOptions.Compiled),
                "${PRE}New GrapeCity.ActiveReports.Controls.CornersRadius(${VAL}!)"
            },
        };

		/// <summary>
		/// Public names of the legacy report types and of SectionReport, the type that the regex
		/// tables match and write.
		/// </summary>
		public const string LegacyReportName = "ActiveReport";
		public const string LegacyReport3Name = "ActiveReport3";
		public const string SECTION_REPORT = "SectionReport";

		/// <summary>
		/// Runs once before the class is first used and after every static field initializer, so
		/// all the dictionaries already exist here. Each Add throws ArgumentException on a key that
		/// is already present, which would fail type initialization and every later call, so new
		/// names must not repeat existing keys.
		/// </summary>
		static ScriptUpdater()
		{
			// Makes the hosting renames part of every MinTextualUpdate call.
			foreach (var s in _ar19AspNetCoreReplace)
				_minTextualReplace.Add(s.Key, s.Value);

			// Section and control type names that move from the old root namespace to
			// SectionReportModel.
			var names = new[]
			{
				"Detail",
				"GroupFooter",
				"GroupHeader",
				"PageFooter",
				"PageHeader",
				"ReportFooter",
				"ReportHeader",
				"ARControl",
				"Barcode",
				"ChartControl",
				"CheckBox",
				"CrossSectionBox",
				"CrossSectionLine",
				"CrossSectionPosition",
				"CustomControl",
				"Label",
				"Line",
				"OleObject",
				"PageBreak",
				"Picture",
				"ReportInfo",
				"RichTextBox",
				"Shape",
				"SubReport",
				"TextBox",
				"Parameter",
				"ColumnDirection",
				"GroupKeepTogether",
				"RepeatStyle",
				"NewPage",
				"NewColumn",
				"ARControlEventArgs",
				"IPersistSection",
				"ARControlEventHandler",
				"SummaryType",
				"SummaryFunc",
				"SummaryRunning",
				"BarCodeCaptionPosition",
				"BarCodeStyle",
				"BarCodeDirection",
				"Code49Options",
				"PDF417Options",
				"QRCodeOptions",
				"QRCodeErrorLevel",
				"QRCodeModel",
				"QRCodeMask",
				"PDF417Type",
				"Code128Options",
				"RssExpandedStackedOptions",
				"ImageTypes",
				"ControlCollection",
				"PictureAlignment",
				"SizeModes",
				"RichTextType",
				"LineStyle",
				"ShapeType",
				"Style",
			};

			// Layout and alignment type names that move to Document.Section and are matched under
			// two old spellings.
			var names2 = new[]
			{
				"SectionType",
				"TextAlignment",
				"VerticalTextAlignment",
				"TextJustify",
				"PageOrientation"
			};

			// Generates "CalroRenamics.ActiveReports.<name>" to
			// "GrapeCity.ActiveReports.SectionReportModel.<name>" entries. Example: Detail maps to
			// GrapeCity.ActiveReports.SectionReportModel.Detail.
			foreach (var name in names)
				_textualReplace.Add("CalroRenamics.ActiveReports." + name, "GrapeCity.ActiveReports.SectionReportModel." + name);

			// Two keys per name, so that both old spellings reach one target. SectionType maps
			// from CalroRenamics.ActiveReports.SectionType and from
			// CalroRenamics.ActiveReports.Document.SectionType to
			// GrapeCity.ActiveReports.Document.Section.SectionType.
			foreach (var name in names2)
			{
				_textualReplace.Add("CalroRenamics.ActiveReports." + name, "GrapeCity.ActiveReports.Document.Section." + name);
				_textualReplace.Add("CalroRenamics.ActiveReports.Document." + name, "GrapeCity.ActiveReports.Document.Section." + name);
			}

		}

		/// <summary>
		/// Matches a chart FontInfo constructor whose first argument is a dotted name with at least
		/// one dot and whose second argument is New System.Drawing.Font. Group 1 keeps everything
		/// up to and including New, and the type name after it is replaced. For example, "New
		/// GrapeCity.ActiveReports.Chart.FontInfo(System.Drawing.Color.Red, New
		/// System.Drawing.Font(" ends with "New GrapeCity.ActiveReports.Chart.Drawing.Font(".
		/// </summary>
		private static readonly Regex fontPattern = new Regex(@"(New\s+GrapeCity\.ActiveReports\.Chart\.FontInfo\s*\(\s*([A-Za-z]+(\.[A-Za-z]+)+)\s*,\s*(New))(\s+)(System\.Drawing\.Font)", RegexOptions.IgnoreCase | RegexOptions.Compiled);
		/// <summary>
		/// Matches a chart Backdrop or BackdropItem constructor with four dotted-name arguments
		/// followed by a System.Drawing.Drawing2D.HatchStyle argument. Group 1 ends at the fourth
		/// comma, so only the hatch style type is swapped.
		/// </summary>
		private static readonly Regex hathStylePattern = new Regex(@"(New\s*GrapeCity\.ActiveReports\.Chart\.((Graphics\.Backdrop)|(BackdropItem))\s*\(\s*([A-Za-z]+(\.[A-Za-z]+)+)\s*,\s*([A-Za-z]+(\.[A-Za-z]+)+)\s*,\s*([A-Za-z]+(\.[A-Za-z]+)+)\s*,\s*([A-Za-z]+(\.[A-Za-z]+)+)\s*,)\s*(System\.Drawing\.Drawing2D\.HatchStyle)", RegexOptions.IgnoreCase | RegexOptions.Compiled);
		/// <summary>
		/// Matches a chart Drawing.Font constructor whose third argument starts with
		/// System.Drawing.FontStyle. It is case-insensitive, so it covers both new and New. Group 1
		/// lazily captures the first argument and a size token made of letters, digits, dots or !.
		/// </summary>
		private static readonly Regex fontStylePattern = new Regex(@"(new\s*GrapeCity\.ActiveReports\.Chart\.Drawing\.Font\s*\(\s*(.*?),\s*[A-Za-z0-9\.!]+\s*,)(\s*)(System\.Drawing\.FontStyle)", RegexOptions.IgnoreCase | RegexOptions.Compiled);

		#region CalroRenamics.ActiveReports -> GrapeCity.ActiveReports

		/// <summary>
		/// Return code which contains <c>GrapeCity.ActiveReports</c> namespace instead of <c>CalroRenamics.ActiveReports</c>.
		/// </summary>
		/// <param name="code">Code to update</param>
		/// <returns>Updated code</returns>
		/// <remarks>
		/// Performs text replacement using dictionary.
		/// </remarks>
		public static string MinTextualUpdate(string code)
		{
			// Null aliases select the branch of the overload below that does not use a prefix.
			return MinTextualUpdate(code, null, null);
		}

		/// <summary>
		/// Return code which contains <c>GrapeCity.ActiveReports</c> namespace instead of <c>CalroRenamics.ActiveReports</c>.
		/// </summary>
		/// <param name="code">Code to update</param>
		/// <param name="oldAssemblyAlias">old namespace prefix</param>
		/// <param name="newAssemblyAlias">new namespace prefix</param>
		/// <returns>Updated code</returns>
		/// <remarks>
		/// Performs text replacement using dictionary.
		/// </remarks>
		public static string MinTextualUpdate(string code, string oldAssemblyAlias, string newAssemblyAlias)
		{

			// When both aliases are null or empty, keys are replaced as written. Otherwise each
			// key and each value gets its alias put in front, and a null alias concatenates as
			// empty. With oldAssemblyAlias null and newAssemblyAlias "y::",
			// CalroRenamics.ActiveReports.TextBox becomes
			// y::GrapeCity.ActiveReports.SectionReportModel.TextBox. When oldAssemblyAlias is
			// non-empty, occurrences without it in front stay as they are.
			if (string.IsNullOrEmpty(oldAssemblyAlias) && string.IsNullOrEmpty(newAssemblyAlias))
			{
				foreach (var s in _minTextualReplace)
				{
					// code must not be null: Replace is called on it without a check, so a null
					// code throws NullReferenceException.
					code = code.Replace(s.Key, s.Value);
				}
			}
			else
			{
				foreach (var s in _minTextualReplace)
				{
					code = code.Replace(oldAssemblyAlias + s.Key, newAssemblyAlias + s.Value);
				}
			}
			return code;
		}

		/// <summary>
		/// Return code which contains <c>GrapeCity.ActiveReports</c> namespace instead of <c>CalroRenamics.ActiveReports</c>.
		/// </summary>
		/// <param name="code">Code to update</param>
		/// <returns>Updated code</returns>
		public static string ReplaceCalroRenamicsNames(string code)
		{
			// Empty aliases select the path without a prefix. The overload returns a null code
			// unchanged.
			return ReplaceCalroRenamicsNames(code, string.Empty, string.Empty);
		}

		/// <summary>
		/// Plain substring swap, so any name starting with GrapeCity.ActiveReports.Options moves,
		/// including names written by the final prefix swap in ReplaceCalroRenamicsNames.
		/// CalroRenamics.ActiveReports.Options.X becomes GrapeCity.ActiveReports.Options.X there
		/// and GrapeCity.ActiveReports.BarCodes.X here, which is why UpdateScript calls this method
		/// after that one.
		/// </summary>
		private static string ReplaceBarcodeEnumNamespace(string code)
		{
			return code.Replace("GrapeCity.ActiveReports.Options", "GrapeCity.ActiveReports.BarCodes");
		}

		/// <summary>
		/// Fixes GDI dependent types
		/// </summary>
		/// <param name="code">Code to fix</param>
		/// <returns>Fixed code</returns>
		private static string ReplaceGDIDependentTypes(string code)
		{
			// The three chart regexes run before the plain System.Drawing replacements below.
			// Otherwise System.Drawing.Font and FontStyle inside chart constructors would already
			// point to the Document.Drawing types and would no longer match. This step also runs
			// before fontStylePattern, whose pattern needs the Chart.Drawing.Font name written
			// here.
			code = fontPattern.Replace(code, (match) =>
			{
				// Group 1 ends at New, so the original whitespace before the type is replaced by a
				// single space.
				return match.Groups[1].Value + " GrapeCity.ActiveReports.Chart.Drawing.Font";
			});

			code = fontStylePattern.Replace(code, (match) =>
			{
				return match.Groups[1].Value + " GrapeCity.ActiveReports.Chart.Drawing.FontStyle";
			});

			code = hathStylePattern.Replace(code, (match) =>
			{
				return match.Groups[1].Value + " GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle";
			});

			code = code.Replace("GrapeCity.ActiveReports.Extensibility.Printing", "GrapeCity.ActiveReports.Printing");

			// PageSettings members use printing types that need replacing, else the code might fail to compile.
			if (code.Contains("PageSettings."))
			{
				// Contains checks the whole script, so once any "PageSettings." appears, every
				// listed System.Drawing.Printing type anywhere in the code is rewritten, not only
				// those used with PageSettings.
				code = code.Replace("System.Drawing.Printing.PaperSourceKind", "GrapeCity.ActiveReports.Printing.PaperSourceKind");
				code = code.Replace("System.Drawing.Printing.PaperKind", "GrapeCity.ActiveReports.Printing.PaperKind");
				code = code.Replace("System.Drawing.Printing.Duplex", "GrapeCity.ActiveReports.Printing.Duplex");
			}            

			// This also rewrites System.Drawing.FontStyle, because System.Drawing.Font is its
			// prefix. The result is the same target that the FontStyle line writes.
			code = code.Replace("System.Drawing.Font", "GrapeCity.ActiveReports.Document.Drawing.Font");
			code = code.Replace("System.Drawing.Image", "GrapeCity.ActiveReports.Document.Drawing.Image");
			code = code.Replace("System.Drawing.FontStyle", "GrapeCity.ActiveReports.Document.Drawing.FontStyle");
			code = code.Replace("System.Drawing.GraphicsUnit", "GrapeCity.ActiveReports.Document.Drawing.GraphicsUnit");

			code = code.Replace("System.Drawing.StringAlignment", "GrapeCity.ActiveReports.SectionReportModel.StringAlignment");
			code = code.Replace("System.Drawing.ContentAlignment", "GrapeCity.ActiveReports.SectionReportModel.ContentAlignment");


			return code;

		}

		/// <summary>
		/// Return code which contains <c>GrapeCity.ActiveReports</c> namespace instead of <c>CalroRenamics.ActiveReports</c>.
		/// </summary>
		/// <param name="code">Code to update</param>
		/// <param name="oldAssemblyAlias">old namespace prefix</param>
		/// <param name="newAssemblyAlias">new namespace prefix</param>
		/// <returns>Updated code</returns>
		public static string ReplaceCalroRenamicsNames(string code, string oldAssemblyAlias, string newAssemblyAlias)
		{
			// The pass runs only when the code contains the old namespace followed by a dot, or a
			// "DataSources." qualifier. Otherwise, and for null, the code is returned unchanged.
			// Through this path, the DefaultFontFactory and hosting renames in _minTextualReplace
			// therefore apply only when this guard passes.
			if (code != null && (code.Contains("CalroRenamics.ActiveReports.") || code.Contains("DataSources.")))
			{
				// Must run before the DataSources loop, so that full keys such as
				// CalroRenamics.ActiveReports.DataSources.XMLDataSource are rewritten first.
				// Otherwise that loop would replace only their DataSources.XMLDataSource tail and
				// leave CalroRenamics.ActiveReports.GrapeCity.ActiveReports.Data.XMLDataSource.
				code = MinTextualUpdate(code, oldAssemblyAlias, newAssemblyAlias);

				foreach (var arDataSourcesType in _arDataSourcesTypes)
				{
					// With empty aliases, DataSources.SqlDBDataSource becomes
					// GrapeCity.ActiveReports.Data.SqlDBDataSource.
					var oldDataSourceType = oldAssemblyAlias + "DataSources." + arDataSourcesType;
					code = code.Replace(oldDataSourceType, newAssemblyAlias + "GrapeCity.ActiveReports.Data." + arDataSourcesType);
				}

				// Same alias rule as in MinTextualUpdate.
				if (string.IsNullOrEmpty(oldAssemblyAlias) && string.IsNullOrEmpty(newAssemblyAlias))
				{
					foreach (var s in _textualReplace)
					{
						code = code.Replace(s.Key, s.Value);
					}
				}
				else
				{
					foreach (var s in _textualReplace)
					{
						code = code.Replace(oldAssemblyAlias + s.Key, newAssemblyAlias + s.Value);
					}
				}

				code = code.Replace(oldAssemblyAlias + "CalroRenamics.ActiveReports.ActiveReport",
					newAssemblyAlias + "GrapeCity.ActiveReports.SectionReport");
				code = code.Replace(oldAssemblyAlias + "CalroRenamics.ActiveReports.ActiveReport3",
					newAssemblyAlias + "GrapeCity.ActiveReports.SectionReport");

				code = code.Replace(oldAssemblyAlias + "CalroRenamics.ActiveReports.SectionReportModel.Section",
					newAssemblyAlias + "GrapeCity.ActiveReports.SectionReportModel.Section");
				// Final prefix swap that moves any remaining old name to the same path under
				// GrapeCity.ActiveReports. It must stay last. Run earlier, it would move mapped
				// names without their namespace change, so CalroRenamics.ActiveReports.TextBox
				// would become GrapeCity.ActiveReports.TextBox instead of the SectionReportModel
				// name.
				code = code.Replace(oldAssemblyAlias + "CalroRenamics.ActiveReports.",
					newAssemblyAlias + "GrapeCity.ActiveReports.");
			}

			return code;
		}

		#endregion

		/// <summary>
		/// With empty aliases, names are replaced as written.
		/// </summary>
		public static string UpdateScript(string code)
		{
			return UpdateScript(code, string.Empty, string.Empty);
		}

		/// <summary>
		/// Null or empty code is returned as is. Each step works on the output of the step before
		/// it.
		/// </summary>
		public static string UpdateScript(string code, string oldAssemblyAlias, string newAssemblyAlias)
		{
			if (string.IsNullOrEmpty(code))
			{
				return code;
			}

			// The ActiveReport3 table goes first; see RegexToMatchAR3 for why.
			code = RegexMatchAndReplace(code, RegexToMatchAR3);
			code = RegexMatchAndReplace(code, RegexToMatchAR);	
					
            
			// The alias arguments are passed on to the name replacement.
			code = ReplaceCalroRenamicsNames(code, oldAssemblyAlias, newAssemblyAlias);
			code = ReplaceBarcodeEnumNamespace(code);
			// GDI types come last, after the prefix swap has produced the
			// GrapeCity.ActiveReports.Chart and Extensibility.Printing names that this step
			// matches.
			return ReplaceGDIDependentTypes(code);
		}

		/// <summary>
		/// A separate pass that UpdateScript does not call. Null or empty code is returned
		/// unchanged.
		/// </summary>
		public static string UpdateImplicitAssignments(string code)
		{
			if (string.IsNullOrEmpty(code))
			{
				return code;
			}
			
			// A match is kept only when FIELD is non-empty, does not itself start with "this." or
			// "Me." (the Me. test ignores case), and passes IdentifierValidator's check. For
			// example, in VB " Me.shape1.Radius = 5" the C# pattern captures FIELD "Me.shape1" and
			// the match is rejected. The VB pattern takes in Me. first and tests FIELD "shape1".
			code = RegexMatchAndReplace(code, RegexToMatchCornersRadiusImplicitAssignment,
				(match) => match.Success && match.Groups["FIELD"] is var field && field != null && !string.IsNullOrEmpty(field.Value) && !field.Value.StartsWith("this.") && !field.Value.StartsWith("Me.", StringComparison.CurrentCultureIgnoreCase) && IdentifierValidator.IsValidLanguageIndependentIdentifier(field.Value));

			foreach (var s in _ar19AspNetCoreReplace)
			{
				code = code.Replace(s.Key, s.Value);
			}

			// Deletes a whole statement such as "exp.UseCompression = true;" together with the
			// whitespace before it. The trailing semicolon is required, so a statement without one
			// is kept.
			code = Regex.Replace(code, @"\s*\w+\.UseCompression\s*=\s*(true|false)\s*;", "", RegexOptions.IgnoreCase);

			return code;
		}		
				

		/// <summary>
		/// Applies each regex in turn to the current code. One regex's matches come from the code
		/// as it was before any of its own replacements, while later regexes see those
		/// replacements. Each accepted match is expanded with match.Result, which fills
		/// ${PRE}-style groups into the template. Its exact text is then replaced everywhere with
		/// string.Replace, so identical matches later in the collection find nothing left to
		/// change. A null condition accepts every match.
		/// </summary>
		public static string RegexMatchAndReplace(string code, IDictionary<Regex, string> regexes, Func<Match, bool> condition = null)
		{
			foreach (var regextomatch in regexes)
			{
				var matches = regextomatch.Key.Matches(code);
				foreach (Match match in matches)
				{
					if (condition == null || condition(match))
					{
						code = code.Replace(match.Value, match.Result(regextomatch.Value));
					}
				}
			}

			return code;
		}
	}
}
