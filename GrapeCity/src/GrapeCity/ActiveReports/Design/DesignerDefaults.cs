using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// The default values that the page report designer shows for report and item properties: the
	/// property grid's DefaultValue attributes, the expression converters' fallbacks and the values
	/// that multi-side editors (borders, padding, rounding radius) give to a side left empty. They
	/// follow the report model's own defaults (<see cref="Style"/>'s constants, the model's initial
	/// values).
	/// </summary>
	internal static class DesignerDefaults
	{
		// Report
		public static readonly ExpressionInfo Language = ExpressionInfo.EmptyString;
		public const int AutoRefresh = 0;
		public const CollateBy CollateBy = PageReportModel.CollateBy.Simple;
		public const DataElementStyle DataElementStyleReport = DataElementStyle.AttributeNormal;
		public const DataElementStyle DataElementStyleTextBox = DataElementStyle.Auto;

		// Designer surface
		public const GridMode GridMode = Design.GridMode.Lines;
		public static readonly Length GridSpacing = new Length("0.125in");
		public const bool SnapToGrid = true;
		public const bool SnapToLines = true;

		// Body, page and item layout
		public const int Columns = 1;
		public static readonly Length ColumnSpacing = new Length("0.5in");
		public static readonly Length Margins = new Length("0in");
		public static readonly Length LocationLeft = new Length("0in");
		public static readonly Length LocationTop = new Length("0in");
		public static readonly Length ItemSize = new Length("0in");

		// Pagination and data output
		public const bool KeepTogether = false;
		public const bool PageBreakAtStart = false;
		public const bool PageBreakAtEnd = false;
		public const StartNewPage NewPage = StartNewPage.None;
		public const bool NewSection = false;
		public const bool PreventOrphanedHeader = false;
		public const bool PreventOrphanedFooter = false;
		public const bool TablePreventOrphanedHeader = false;
		public const bool RepeatOnNewPage = false;
		public const bool RepeatHeaderOnNewPage = false;
		public const bool RepeatFooterOnNewPage = false;
		public const bool PrintAtBottom = false;
		public const bool CanGrow = false;
		public const bool CanShrink = false;
		public const DataElementOutput DataElementOutput = PageReportModel.DataElementOutput.Auto;
		public const DataElementOutput DetailDataElementOutput = PageReportModel.DataElementOutput.Output;
		public const DataElementOutput CellDataElementOutput = PageReportModel.DataElementOutput.Output;
		public const DataElementOutput DataInstanceElementOutput = PageReportModel.DataElementOutput.Output;

		// Matrix and tablix
		public const LayoutDirection LayoutDirection = PageReportModel.LayoutDirection.LTR;
		public const int GroupsBeforeRowHeaders = 0;
		public const bool RepeatColumnHeaders = false;
		public const bool RepeatRowHeaders = false;
		public const int FrozenRows = 0;
		public const int FrozenColumns = 0;
		public const bool RepeatToFill = false;

		// Subreport
		public const bool MergeTransactions = false;
		public const bool SubstituteThemeOnSubreport = false;

		// Style: the side values as text, the whole values as expressions
		public const string Padding = Style.ShadowOffsetDefault;
		public const string BorderStyle = Style.BorderStyleDefault;
		public const string BorderWidth = Style.BorderWidthDefault;
		public const string BorderColor = Style.BorderColorDefault;
		public const string RoundingRadius = "0pt";
		public static readonly ExpressionInfo DefaultBorderStyle = ExpressionInfo.Parse(Style.BorderStyleDefault);
		public static readonly ExpressionInfo DefaultLineBorderStyle = ExpressionInfo.Parse(Style.LineBorderStyleDefault);
		public static readonly ExpressionInfo DefaultBorderWidth = ExpressionInfo.Parse(Style.BorderWidthDefault);
		public static readonly ExpressionInfo DefaultBorderColor = ExpressionInfo.Parse(Style.BorderColorDefault);
		public static readonly ExpressionInfo DefaultRoundingRadius = ExpressionInfo.Parse(RoundingRadius);
		public static readonly ExpressionInfo FontStyle = ExpressionInfo.Parse(Style.FontStyleDefault);
		public static readonly ExpressionInfo FontFamily = ExpressionInfo.Parse(Style.FontFamilyDefault);
		public static readonly ExpressionInfo FontSize = ExpressionInfo.Parse(Style.FontSizeDefault);
		public static readonly ExpressionInfo FontWeight = ExpressionInfo.Parse(Style.FontWeightDefault);
		public static readonly ExpressionInfo Calendar = ExpressionInfo.Parse("Gregorian");
		public static readonly ExpressionInfo WritingMode = ExpressionInfo.Parse(Style.WritingModeDefault);
		public static readonly ExpressionInfo UprightInVerticalText = ExpressionInfo.Parse(Style.UprightInVerticalTextDefault);
		public const ImageSource BackgroundSource = ImageSource.External;

		// Items
		public const ImageSource ImageSource = PageReportModel.ImageSource.External;
		public const ImageSizing ImageSizing = PageReportModel.ImageSizing.AutoSize;
		public static readonly ExpressionInfo ImageHorizontalAlignment = ExpressionInfo.Parse("Left");
		public static readonly ExpressionInfo ImageVerticalAlignment = ExpressionInfo.Parse("Top");
		public static readonly ExpressionInfo DefaultShapeStyle = ExpressionInfo.Parse("Rectangle");
		public static readonly ExpressionInfo Checked = ExpressionInfo.Parse("False");
		public static readonly ExpressionInfo TextBoxInitialToggleState = ExpressionInfo.Parse("Collapsed");
		public static readonly ExpressionInfo BarcodeValue = ExpressionInfo.EmptyString;
		public static readonly Length BarcodeBarHeight = Length.Empty;
		public static readonly Length SupplementSpacingDefault = Length.Empty;

		// Chart
		public const ChartPalette Palette = ChartPalette.Default;
		public static readonly ExpressionInfo AxisLineColor = ExpressionInfo.Parse(Style.BorderColorDefault);
		public static readonly ExpressionInfo AxisLineStyle = ExpressionInfo.Parse(Style.LineBorderStyleDefault);
		public static readonly ExpressionInfo ReferenceLineColor = ExpressionInfo.Parse(Style.BorderColorDefault);
		public static readonly ExpressionInfo ReferenceLineStyle = ExpressionInfo.Parse(Style.LineBorderStyleDefault);
		public static readonly ExpressionInfo ReferenceLineWidth = ExpressionInfo.Parse(Style.BorderWidthDefault);
	}
}
