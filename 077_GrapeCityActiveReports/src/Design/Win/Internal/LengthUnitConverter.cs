/*
 * Converts report lengths into the unit system chosen in the designer's culture settings. It also
 * holds fixed sizes, formatting strings and resource-based name and expression patterns used when
 * laying out generated report content. ConvertToGlobalUnits looks up the unit on every call
 * through GetGlobalUnitSystem, so a change in the culture service applies to the next conversion.
 * The ReportDefaults lengths are all defined in inches.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.PageReportModel;
using ARDataBindingWizard = GrapeCity.ActiveReports.Design.DataBindingWizard;
using DesignResources = GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class LengthUnitConverter
    {
        /// <summary>
        /// Some lengths come back as the same value: invalid or undefined ones, ones already in the
        /// global unit, and any whose global unit is outside the five handled cases. Otherwise the
        /// magnitude is recomputed in the new unit. For example, 2.54 cm with Inches as the global
        /// unit becomes a Length of 1 inch.
        /// </summary>
        internal static Length ConvertToGlobalUnits(Length length)
        {
            if (!length.IsValid || length.IsUndefined)
            {
                return length;
            }

            var globalUnit = GetGlobalUnitSystem();
            if (length.OriginalUnit == globalUnit)
            {
                return length;
            }

            switch (globalUnit)
            {
                case Length.Unit.Inches:
                    return new Length(length.ToInches(), Length.Unit.Inches);
                case Length.Unit.Picas:
                    return new Length(length.ToPica(), Length.Unit.Picas);
                case Length.Unit.Centimeters:
                    return new Length(length.ToCentimeters(), Length.Unit.Centimeters);
                case Length.Unit.Millimeters:
                    return new Length(length.ToMillimeters(), Length.Unit.Millimeters);
                case Length.Unit.Points:
                    return new Length(length.ToPoints(), Length.Unit.Points);
                default:
                    return length;
            }
        }

        /// <summary>
        /// Queried from GlobalServices on every call; inches are used when no
        /// DesignerCultureService is registered.
        /// </summary>
        private static Length.Unit GetGlobalUnitSystem()
        {
            var designerCultureServiceRepo = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;

            if (designerCultureServiceRepo == null)
                return Length.Unit.Inches;

            return designerCultureServiceRepo.DefaultLengthUnit;
        }
    }

    /// <summary>
    /// Static field initializers run once when the type is first used, so the resource-based
    /// strings hold the text read at that moment and do not follow later resource lookups.
    /// </summary>
    internal static class ReportDefaults
    {
        internal static readonly Length RowHeight = new Length(0.25, Length.Unit.Inches);

        /// <summary>
        /// ReportLayoutHelper.CalculateTopOffset adds three of these, reserving 0.75 inch above
        /// page-report content when the report name is shown.
        /// </summary>
        internal static readonly Length InformationTextBoxHeight = new Length(0.25, Length.Unit.Inches);

        internal static readonly Length SmallInfoPanelWidth = new Length(1.5, Length.Unit.Inches);

        internal static readonly Length BigInfoPanelWidth = new Length(3, Length.Unit.Inches);

        internal static readonly Length PageSettingsFooterHeaderHeight = new Length(0.5, Length.Unit.Inches);

        /// <summary>
        /// Kept as an RDL size string with a unit suffix rather than as a Length.
        /// </summary>
        internal static readonly string TextBoxPadding = "2pt";

        internal static readonly bool TextBoxCanGrow = true;

        /// <summary>
        /// Unlike the fields above, these and the rest below are not readonly, so an assignment
        /// anywhere in the assembly changes them for every later reader.
        /// </summary>
        internal static string HeaderFieldExpressionValuePattern = ARDataBindingWizard.DataBindingWizardResources.HeaderFieldExpressionValuePattern;

        internal static string CountSummaryExpressionValuePattern = ARDataBindingWizard.DataBindingWizardResources.CountSummaryExpressionValuePattern;

        internal static string MaxSummaryExpressionValuePattern = ARDataBindingWizard.DataBindingWizardResources.MaxSummaryExpressionValuePattern;

        internal static string MinSummaryExpressionValuePattern = ARDataBindingWizard.DataBindingWizardResources.MinSummaryExpressionValuePattern;

        internal static string SumSummaryExpressionValuePattern = ARDataBindingWizard.DataBindingWizardResources.SumSummaryExpressionValuePattern;

        internal static string AvgSummaryExpressionValuePattern = ARDataBindingWizard.DataBindingWizardResources.AvgSummaryExpressionValuePattern;

        internal static string TableGroupNamePattern = ARDataBindingWizard.DataBindingWizardResources.TableGroupNamePattern;

        internal static string TableGroupCellNamePattern = ARDataBindingWizard.DataBindingWizardResources.TableGroupCellNamePattern;

        internal static string TableName = DesignResources.Toolbox.ToolboxResources.Table;

        internal static string TablixName = DesignResources.Toolbox.ToolboxResources.Tablix;

        /// <summary>
        /// Font, size and alignment for the header and footer summary text boxes are stored as
        /// plain strings, not typed values.
        /// </summary>
        internal static string PageSettingsFooterHeaderSummariesTextBoxFontName = "Arial";

        internal static string PageSettingsFooterHeaderSummariesTextBoxFontSize = "12pt";

        internal static string PageSettingsFooterHeaderSummariesTextBoxAlign = "Center";

        internal static string PaperKindKey = "PaperKind";

        internal static bool PageSettingsFooterHeaderPrintOnFirtsPage = true;

        internal static bool PageSettingsFooterHeaderPrintOnLastPage = true;

        internal static string TotalString = ARDataBindingWizard.DataBindingWizardResources.TotalCellPattern;

        internal static string TablixColumnGroupNamePattern = ARDataBindingWizard.DataBindingWizardResources.TablixColumnGroupNamePattern;

        internal static string TablixRowGroupNamePattern = ARDataBindingWizard.DataBindingWizardResources.TablixRowGroupNamePattern;

        internal static string ChartName = DesignResources.Toolbox.ToolboxResources.Chart;

        internal static string ChartPlotNamePattern = ARDataBindingWizard.DataBindingWizardResources.ChartPlotNamePattern;

        internal static string ChartPlotDataCollectionNamePattern = ARDataBindingWizard.DataBindingWizardResources.ChartPlotDataCollectionNamePattern;

        internal static string GaugeChartLabelText = ARDataBindingWizard.DataBindingWizardResources.GaugeChartLabelText;
    }
}
