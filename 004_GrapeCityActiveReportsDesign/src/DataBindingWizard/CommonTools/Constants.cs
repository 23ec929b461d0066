/*
 * Fixed sizes, text-box formatting values and naming patterns shared by the data binding wizard's
 * layout code. The Length values are all given in inches. The pattern strings are read from
 * DataBindingWizardResources once, when the class is first used.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools
{
    internal static class Constants
    {
        /// <summary>
        /// Height of a generated row. It is fixed at a quarter inch in inches and is not converted
        /// to the designer's unit system here.
        /// </summary>
        internal static readonly Length RowHeight = new Length(0.25, Length.Unit.Inches);
        internal static readonly Length InformationTextBoxHeight = new Length(0.25, Length.Unit.Inches);
        internal static readonly Length SmallInfoPanelWidth = new Length(1.5, Length.Unit.Inches);
        internal static readonly Length BigInfoPanelWidth = new Length(3, Length.Unit.Inches);
        internal static readonly Length PageSettingsFooterHeaderHeight = new Length(0.5, Length.Unit.Inches);

        /// <summary>
        /// Padding is kept as a unit string, not a Length.
        /// </summary>
        internal static readonly string TextBoxPadding = "2pt";
        internal static readonly bool TextBoxCanGrow = true;

        /// <summary>
        /// Unlike the members above, this field and the strings and flags below are not readonly,
        /// so any code in the assembly can reassign them for every later caller.
        /// </summary>
        internal static string HeaderFieldExpressionValuePattern = DataBindingWizardResources.HeaderFieldExpressionValuePattern;

        internal static string CountSummaryExpressionValuePattern = DataBindingWizardResources.CountSummaryExpressionValuePattern;
        internal static string MaxSummaryExpressionValuePattern = DataBindingWizardResources.MaxSummaryExpressionValuePattern;
        internal static string MinSummaryExpressionValuePattern = DataBindingWizardResources.MinSummaryExpressionValuePattern;
        internal static string SumSummaryExpressionValuePattern = DataBindingWizardResources.SumSummaryExpressionValuePattern;
        internal static string AvgSummaryExpressionValuePattern = DataBindingWizardResources.AvgSummaryExpressionValuePattern;
        internal static string TableGroupNamePattern = DataBindingWizardResources.TableGroupNamePattern;
        internal static string TableGroupCellNamePattern = DataBindingWizardResources.TableGroupCellNamePattern;

        /// <summary>
        /// Font, size and alignment applied to summary text boxes in page headers and footers.
        /// </summary>
        internal static string PageSettingsFooterHeaderSummariesTextBoxFontName = "Arial";
        internal static string PageSettingsFooterHeaderSummariesTextBoxFontSize = "12pt";
        internal static string PageSettingsFooterHeaderSummariesTextBoxAlign = "Center";
        /// <summary>
        /// Key string used when looking up the paper kind setting.
        /// </summary>
        internal static string PaperKindKey = "PaperKind";

        internal static bool PageSettingsFooterHeaderPrintOnFirtsPage = true;
        internal static bool PageSettingsFooterHeaderPrintOnLastPage = true;
        internal static string TotalString = DataBindingWizardResources.TotalCellPattern;
        internal static string TablixColumnGroupNamePattern  = DataBindingWizardResources.TablixColumnGroupNamePattern;
        internal static string TablixRowGroupNamePattern = DataBindingWizardResources.TablixRowGroupNamePattern;
        internal static string ChartPlotNamePattern = DataBindingWizardResources.ChartPlotNamePattern;
        internal static string ChartPlotDataCollectionNamePattern = DataBindingWizardResources.ChartPlotDataCollectionNamePattern;
        internal static string GaugeChartLabelText = DataBindingWizardResources.GaugeChartLabelText;
    }
}
