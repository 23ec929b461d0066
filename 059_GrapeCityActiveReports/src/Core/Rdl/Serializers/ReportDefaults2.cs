/*
 * Holds default values for report model properties, grouped by the element they apply to: lengths
 * as unit-suffixed strings such as "0.25in", flags as booleans, enum members, and expression
 * defaults as ExpressionInfo objects. Some scalar and enum values are const and the rest are
 * static readonly, created when the class is first initialized. Several settings appear more than
 * once under different names with different values, such as KeepTogether and BandKeepTogether, so
 * callers must read the field that matches the element they handle.
 */
using System;
using GrapeCity.Enterprise.Data.Expressions;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Json.Design;
using CheckStyle = GrapeCity.ActiveReports.Rdl.Json.Design.CheckStyle;
using InputType = GrapeCity.ActiveReports.Rdl.Json.Design.InputType;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    internal static partial class ReportDefaults2
    {
        #region Common
        /// <summary>
        /// Grid items default to false here, while band defaults under DefaultBand set
        /// BandKeepTogether to true.
        /// </summary>
        public const System.Boolean KeepTogether = false;
    
        #endregion Common
    
        #region DesignLayer
        /// <summary>
        /// A const value is copied into each caller when that caller is compiled, so changing one
        /// only takes effect in code that is recompiled; static readonly fields are read at run
        /// time instead.
        /// </summary>
        public const System.String LayerName = "default";
        public const System.Boolean LayerDesignerLock = false;
        public const System.Single LayerDesignerTransparency = 0;
        public const System.Boolean LayerDesignerVisible = true;
        public const System.Boolean LayerDesignerDataFieldVisible = true;
        public const GrapeCity.ActiveReports.PageReportModel.TargetDevices LayerTargetDevice = GrapeCity.ActiveReports.PageReportModel.TargetDevices.All;
        #endregion DesignLayer
    
        #region ReportParts
        public const System.String ReportDataElementName = "Report";
        public static readonly GrapeCity.ActiveReports.PageReportModel.EnableEmptyArray EnableEmptyArray = GrapeCity.ActiveReports.PageReportModel.EnableEmptyArray.Auto;
        #endregion ReportParts
    
        #region Report
        /// <summary>
        /// With PageWidth at 8.5in, a 6.5in report leaves 2in of page width uncovered even though
        /// the default Margin is 0in.
        /// </summary>
        public const System.String ReportWidth = "6.5in";
        #endregion Report
    
        #region Page
        public const System.String PageWidth = "8.5in";
        public const System.String PageHeight = "11in";
        public const System.String Margin = "0in";
    
        public const System.Boolean PrintFooterAtBottom = false;
    
        public const System.String ColumnSpacing = "0.5in";
        public const GrapeCity.ActiveReports.PageReportModel.PaperOrientation PageOrientation = GrapeCity.ActiveReports.PageReportModel.PaperOrientation.Portrait;
        #endregion Page
    
        #region PageSections
        public const System.String PageSectionHeight = "0.25in";
        public const System.Boolean PrintOnFirstPage = true;
        public const System.Boolean PrintOnLastPage = true;
        public const System.String BodySectionHeight = "2in";
        #endregion PageSections
    
        #region Grid
        public const System.Boolean CanGrow = false;
        public const System.Boolean CanShrink = false;
    
        /// <summary>
        /// A span of 1 means each cell covers exactly one row and one column unless a span is set.
        /// </summary>
        public const System.Int32 RowSpan = 1;
        public const System.Int32 ColSpan = 1;
        public const System.String RowHeight = "0.25in";
        public const System.Int32 LevelCount = 1;
        public const System.Int32 BodyCount = 1;
        public const System.Boolean RepeatToFill = false;
        public const System.Boolean RepeatOnNewPage = false;
        public const System.Boolean RepeatColumnHeaders = false;
        public const System.Boolean RepeatRowHeaders = false;
        /// <summary>
        /// A count of 0 here, and for FrozenRows and FrozenColumns below, means none by default.
        /// </summary>
        public const System.Int32 GroupsBeforeRowHeaders = 0;
        public const System.Boolean NewSection = false;
    
        public const System.Int32 FrozenRows = 0;
        public const System.Int32 FrozenColumns = 0;
        public const System.Boolean ThrowIfPlaceHoldersEmpty = false;
        public static readonly GrapeCity.ActiveReports.PageReportModel.SortByDirection SortByDirection = GrapeCity.ActiveReports.PageReportModel.SortByDirection.Ascending;
        public const MergePolicy AutoMergeMode = MergePolicy.Never;
        /// <summary>
        /// The field shares its type's name, yet later initializers such as
        /// GroupingDataElementOutput still reach the enum member through DataElementOutput.Output,
        /// because C# resolves member access on a name that is both a field and that field's own
        /// type either way.
        /// </summary>
        public static readonly DataElementOutput DataElementOutput = DataElementOutput.Auto;
        public static readonly BreakLocation PageBreak = BreakLocation.None;
        /// <summary>
        /// Report-level output uses AttributeNormal, while the placeholder default DataElementStyle
        /// is Auto, so the two must not be swapped.
        /// </summary>
        public static readonly DataElementStyle ReportDataElementStyle = DataElementStyle.AttributeNormal;
        public static readonly CollateBy CollateBy = CollateBy.Simple;
        /// <summary>
        /// Omit, PageBreakDisabled, InitialToggleState and Checked all default to the shared
        /// ExpressionInfo.FalseConst instance, an expression object rather than a bool.
        /// </summary>
        public static readonly ExpressionInfo Omit = ExpressionInfo.FalseConst;
        /// <summary>
        /// Groupings and data instances default to Output, while the general DataElementOutput
        /// default is Auto.
        /// </summary>
        public static readonly DataElementOutput GroupingDataElementOutput = DataElementOutput.Output;
        #region Groups
        public static readonly ExpressionInfo PageBreakDisabled = ExpressionInfo.FalseConst;
        #endregion Groups
    
        #region Filters
        public static readonly FilterOperator Operator = FilterOperator.Equal;
        #endregion Filters
        #endregion Grid
    
        #region Placeholder
        public static readonly DataElementStyle DataElementStyle = DataElementStyle.Auto;
        public static readonly ExpressionInfo InitialToggleState = ExpressionInfo.FalseConst;
        #endregion Placeholder
    
        #region CheckBox
        public static readonly ExpressionInfo Checked = ExpressionInfo.FalseConst;
        public static readonly CheckAlignment CheckAlignment = CheckAlignment.MiddleLeft;
        public static readonly CheckStyle CheckStyle = CheckStyle.Check;
        /// <summary>
        /// CheckSize is built with an explicit conversion from the text "10pt", whereas the other
        /// expression defaults in this class call ExpressionInfo.FromString.
        /// </summary>
        public static readonly ExpressionInfo CheckSize = (ExpressionInfo)"10pt";
        #endregion CheckBox
    
        #region TextInput
        public static readonly InputType InputType = InputType.Text;
        /// <summary>
        /// Because TabIndex and the other text-input values are static readonly and not const, they
        /// cannot appear where C# needs a compile-time constant, such as attribute arguments,
        /// switch case labels or default parameter values.
        /// </summary>
        public static readonly System.Int32 TabIndex = 0;
        public static readonly System.Boolean Multiline = false;
        public static readonly System.Boolean Password = false;
        public static readonly System.Boolean Readonly = false;
        public static readonly System.Boolean Required = false;
        public static readonly System.Boolean SpellCheck = false;
        #endregion TextInput
    
        #region DataInstance
        public static readonly DataElementOutput DataInstanceElementOutput = DataElementOutput.Output;
        public static readonly KeepWithGroup KeepWithGroup = KeepWithGroup.None;
        public static readonly GrapeCity.ActiveReports.PageReportModel.LayoutDirection LayoutDirection = GrapeCity.ActiveReports.PageReportModel.LayoutDirection.Ltr;
        #endregion DataInstance
    
        #region Value
        /// <summary>
        /// Alignments are stored as expression objects built from the text "Left" and "Top", not as
        /// enum members.
        /// </summary>
        public static readonly ExpressionInfo HorizontalAlignment = ExpressionInfo.FromString("Left");
        public static readonly ExpressionInfo VerticalAlignment = ExpressionInfo.FromString("Top");
        #endregion Value
    
        #region HTMLImage
        public static readonly ImageSizing Sizing = ImageSizing.AutoSize;
        public static readonly ImageSource Source = ImageSource.External;
        public static readonly ApplyExifOrientation ApplyExifOrientation = ApplyExifOrientation.Auto;
        #endregion HTMLImage
    
        #region Shape
        public static readonly ExpressionInfo ShapeStyle = ExpressionInfo.FromString("Rectangle");
        #endregion Shape
    
        #region BoundSparkline
        /// <summary>
        /// Boolean here is the same type as System.Boolean used elsewhere in this class.
        /// </summary>
        public static readonly Boolean SparklineMarkerVisibility = true;
        public static readonly Boolean SparklineRangeVisibility = false;
        #endregion BoundSparkline
    
        #region BoundBullet
        public static readonly Boolean BulletShowLabels = true;
        #endregion BoundBullet
    
        #region MimeDataField
        public static readonly Boolean EncodeMailMergeFields = true;
        #endregion MimeDataField
    
        #region LineGauge
        public static readonly ExpressionInfo LineWidth = ExpressionInfo.FromString("1pt");
        public static readonly ExpressionInfo LineStyle = ExpressionInfo.FromString("Solid");
        public static readonly ExpressionInfo LineColor = ExpressionInfo.FromString("Black");
        #endregion LineGauge
    
        #region List
        /// <summary>
        /// A list defaults to no numbering, while each list level defaults to Decimal numbering.
        /// </summary>
        public static readonly NumberingStyle NumberingStyle = NumberingStyle.None;
        public static readonly NumberingStyle LevelNumberingStyle = NumberingStyle.Decimal;
        #endregion List
    
        #region DocumentMap
        public static readonly DocumentMapSource DocumentMapSource = DocumentMapSource.All;
        #endregion DocumentMap
    
        #region BandedList
        public static readonly AutoWidth AutoWidth = AutoWidth.None;
        #endregion BandedList
    
        #region DefaultBand
        public static readonly System.Boolean ConsumeWhiteSpace = false;
        public static readonly System.Boolean BandedListPreventOrphanedHeader = false;
        public static readonly System.Boolean BandedListPreventOrphanedFooter = false;
        public static readonly System.Boolean PageBreakAtStart = false;
        public static readonly System.Boolean PageBreakAtEnd = false;
        /// <summary>
        /// Bands default to growing but not shrinking, unlike the Grid defaults, where both CanGrow
        /// and CanShrink are false.
        /// </summary>
        public static readonly System.Boolean BandCanGrow = true;
        public static readonly System.Boolean BandCanShrink = false;
        public static readonly System.Boolean BandKeepTogether = true;
        #endregion DefaultBand
    
        #region Tab
        public static readonly System.String LinkToChild = String.Empty;
        #endregion Tab
    
        #region BarCode2D
        /// <summary>
        /// Checksum and the grouping options default to true, while the structured-append and
        /// connection options default to false.
        /// </summary>
        public static readonly System.Boolean Checksum = true;
        public static readonly Boolean CaptionGrouping = true;
        public static readonly Boolean Code49OptionsGrouping = false;
        public static readonly Boolean DataMatrixOptionsStructuredAppend = false;
        public static readonly Boolean QRCodeOptionsConnection = false;
        #endregion BarCode2D
    
        #region HostedReport
        /// <summary>
        /// Hosted reports default to not substituting the theme and not filling the page, while
        /// hosted styles default InheritStyleSheet to true.
        /// </summary>
        public static readonly System.Boolean SubstituteThemeOnSubreport = false;
        public static readonly System.Boolean FillPage = false;
        #endregion HostedReport
    
        #region HostedStyle
        public static readonly System.Boolean InheritStyleSheet = true;
        #endregion HostedStyle
    
        #region Transaction
        public static readonly System.Boolean MergeTransactions = false;
        #endregion Transaction
    
        #region TableAutoWidth
        /// <summary>
        /// Tables default to preventing an orphaned footer but not an orphaned header, while banded
        /// lists default both BandedListPreventOrphanedHeader and BandedListPreventOrphanedFooter
        /// to false.
        /// </summary>
        public static readonly Boolean PreventOrphanedFooter = true;
        public static readonly Boolean PreventOrphanedHeader = false;
        public static readonly Boolean FixedHeader = false;
        public static readonly Boolean PrintAtBottom = false;
        #endregion TableAutoWidth
    }
}
