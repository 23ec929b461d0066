using GrapeCity.ActiveReports.Core.Rdl.Serializers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// The values the page designer shows as a property's default (the property grid's
	/// DefaultValue, the reset value of the expandable style and barcode editors, the value a list
	/// editor gives a part that is left out). They are the report model's own defaults: those the
	/// definition reader applies (ReportDefaults2) and the default style (Style); a value the
	/// designer sets on a new item differs only where it says so.
	/// </summary>
	internal static class DesignerDefaults
	{
		// Report and body.
		public static readonly ExpressionInfo Language = ExpressionInfo.EmptyString;
		public static readonly int AutoRefresh = 0;
		public static readonly CollateBy CollateBy = ReportDefaults2.CollateBy;
		public static readonly int Columns = 1;
		public static readonly Length ColumnSpacing = new Length(ReportDefaults2.ColumnSpacing);
		public static readonly Length Margins = new Length(ReportDefaults2.Margin);
		public static readonly DataElementStyle DataElementStyleReport = ReportDefaults2.ReportDataElementStyle;
		public static readonly DataElementStyle DataElementStyleTextBox = ReportDefaults2.DataElementStyle;

		// Design surface.
		public static readonly GridMode GridMode = GridMode.Lines;
		public static readonly Length GridSpacing = ConversionService.DefaultGridSpacing;
		public static readonly bool SnapToGrid = true;
		public static readonly bool SnapToLines = true;

		// Report items.
		public static readonly Length ItemSize = Length.Empty;
		public static readonly Length LocationLeft = Length.Empty;
		public static readonly Length LocationTop = Length.Empty;
		public static readonly bool CanGrow = ReportDefaults2.CanGrow;
		public static readonly bool CanShrink = ReportDefaults2.CanShrink;
		public static readonly bool KeepTogether = ReportDefaults2.KeepTogether;
		public static readonly bool PageBreakAtStart = ReportDefaults2.PageBreakAtStart;
		public static readonly bool PageBreakAtEnd = ReportDefaults2.PageBreakAtEnd;
		public static readonly StartNewPage NewPage = TableOfContents.Defaults.NewPage;
		public static readonly DataElementOutput DataElementOutput = ReportDefaults2.DataElementOutput;
		public static readonly DataElementOutput DataInstanceElementOutput = ReportDefaults2.DataInstanceElementOutput;
		public static readonly DataElementOutput DetailDataElementOutput = DataElementOutput.Output;
		public static readonly DataElementOutput CellDataElementOutput = DataElementOutput.Output;
		public static readonly ExpressionInfo TextBoxInitialToggleState = ReportDefaults2.InitialToggleState;
		public static readonly ExpressionInfo Checked = ReportDefaults2.Checked;
		public static readonly bool MergeTransactions = ReportDefaults2.MergeTransactions;
		public static readonly bool SubstituteThemeOnSubreport = ReportDefaults2.SubstituteThemeOnSubreport;

		// Images.
		public static readonly ImageSizing ImageSizing = ReportDefaults2.Sizing;
		public static readonly ImageSource ImageSource = ReportDefaults2.Source;
		public static readonly ImageSource BackgroundSource = Style.DefaultStyle.BackgroundImage.Source;
		public static readonly ExpressionInfo ImageHorizontalAlignment = ReportDefaults2.HorizontalAlignment;
		public static readonly ExpressionInfo ImageVerticalAlignment = ReportDefaults2.VerticalAlignment;

		// Data regions.
		public static readonly LayoutDirection LayoutDirection = ReportDefaults2.LayoutDirection;
		public static readonly int GroupsBeforeRowHeaders = ReportDefaults2.GroupsBeforeRowHeaders;
		public static readonly bool RepeatColumnHeaders = ReportDefaults2.RepeatColumnHeaders;
		public static readonly bool RepeatRowHeaders = ReportDefaults2.RepeatRowHeaders;
		public static readonly bool RepeatToFill = ReportDefaults2.RepeatToFill;
		public static readonly bool RepeatOnNewPage = ReportDefaults2.RepeatOnNewPage;
		public static readonly bool RepeatHeaderOnNewPage = ReportDefaults2.RepeatOnNewPage;
		public static readonly bool RepeatFooterOnNewPage = ReportDefaults2.RepeatOnNewPage;
		public static readonly bool NewSection = ReportDefaults2.NewSection;
		public static readonly int FrozenRows = ReportDefaults2.FrozenRows;
		public static readonly int FrozenColumns = ReportDefaults2.FrozenColumns;
		public static readonly bool PreventOrphanedHeader = ReportDefaults2.PreventOrphanedHeader;
		public static readonly bool PreventOrphanedFooter = ReportDefaults2.PreventOrphanedFooter;
		public static readonly bool PrintAtBottom = ReportDefaults2.PrintAtBottom;
		/// <summary>
		/// A table the designer creates repeats no header alone at a page's foot: it is set on each
		/// new table and table group (the model's own default is false).
		/// </summary>
		public static readonly bool TablePreventOrphanedHeader = true;

		// Style.
		public static readonly ExpressionInfo FontStyle = Style.FontStyleDefault;
		public static readonly ExpressionInfo FontFamily = Style.FontFamilyDefault;
		public static readonly ExpressionInfo FontSize = Style.FontSizeDefault;
		public static readonly ExpressionInfo FontWeight = Style.FontWeightDefault;
		public static readonly ExpressionInfo Padding = Style.DefaultStyle.PaddingLeft;
		public static readonly ExpressionInfo Calendar = Style.DefaultStyle.Calendar;
		public static readonly ExpressionInfo WritingMode = Style.WritingModeDefault;
		public static readonly ExpressionInfo UprightInVerticalText = Style.UprightInVerticalTextDefault;
		public static readonly ExpressionInfo BorderColor = Style.BorderColorDefault;
		public static readonly ExpressionInfo BorderStyle = Style.BorderStyleDefault;
		public static readonly ExpressionInfo BorderWidth = Style.BorderWidthDefault;
		public static readonly ExpressionInfo DefaultBorderColor = BorderColor;
		public static readonly ExpressionInfo DefaultBorderStyle = BorderStyle;
		public static readonly ExpressionInfo DefaultBorderWidth = BorderWidth;
		public static readonly ExpressionInfo DefaultLineBorderStyle = ReportDefaults2.LineStyle;
		public static readonly ExpressionInfo DefaultShapeStyle = ReportDefaults2.ShapeStyle;
		public static readonly ExpressionInfo RoundingRadius = ExpressionInfo.EmptyString;
		public static readonly ExpressionInfo DefaultRoundingRadius = ExpressionInfo.EmptyString;

		// Charts.
		public static readonly ChartPalette Palette = ChartPalette.Default;
		public static readonly BorderColorDesigner AxisLineColor = new BorderColorDesigner(BorderColor);
		public static readonly BorderStyleDesigner AxisLineStyle = new BorderStyleDesigner(DefaultLineBorderStyle);
		public static readonly BorderColorDesigner ReferenceLineColor = new BorderColorDesigner(BorderColor);
		public static readonly BorderStyleDesigner ReferenceLineStyle = new BorderStyleDesigner(DefaultLineBorderStyle);
		public static readonly BorderWidthDesigner ReferenceLineWidth = new BorderWidthDesigner(BorderWidth);

		// Barcodes: the supplement's value, bar height and spacing are unset, as the renderer reads
		// them when the custom property is missing.
		public static readonly ExpressionInfo BarcodeValue = ExpressionInfo.EmptyString;
		public static readonly Length BarcodeBarHeight = Length.Empty;
		public static readonly Length SupplementSpacingDefault = Length.Empty;
	}
}
