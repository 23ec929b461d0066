/*
 * Holds the fixed sizes, text box styling, page header and footer settings, and name and
 * expression patterns used when report items are generated. The string patterns are read from
 * DataBindingWizardResources once, when the class first initializes. The static fields without
 * readonly can be reassigned by any code in the assembly, and every later reader then sees the new
 * value.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal static class ReportDefaults
  {
    /// <summary>
    /// All default lengths are given in inches; LengthUnitConverter can move them into the
    /// designer's unit.
    /// </summary>
    internal static readonly Length RowHeight = new Length(0.25, Length.Unit.Inches);

    internal static readonly Length InformationTextBoxHeight = new Length(0.25, Length.Unit.Inches);
    internal static readonly Length SmallInfoPanelWidth = new Length(1.5, Length.Unit.Inches);
    internal static readonly Length BigInfoPanelWidth = new Length(3, Length.Unit.Inches);
    internal static readonly Length PageSettingsFooterHeaderHeight = new Length(0.5, Length.Unit.Inches);
    /// <summary>
    /// Kept as a text length with unit, the form report style properties take, rather than as a
    /// Length.
    /// </summary>
    internal static readonly string TextBoxPadding = "2pt";
    internal static readonly bool TextBoxCanGrow = true;

    /// <summary>
    /// These pattern strings come from resources, so their text follows the resource culture in
    /// effect when the class initialized.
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
    /// Font, size and alignment for summary text boxes placed in page headers and footers, stored
    /// as report property strings.
    /// </summary>
    internal static string PageSettingsFooterHeaderSummariesTextBoxFontName = "Arial";
    internal static string PageSettingsFooterHeaderSummariesTextBoxFontSize = "12pt";
    internal static string PageSettingsFooterHeaderSummariesTextBoxAlign = "Center";
    /// <summary>
    /// Key string under which the paper kind setting is stored or looked up.
    /// </summary>
    internal static string PaperKindKey = "PaperKind";
    internal static bool PageSettingsFooterHeaderPrintOnFirtsPage = true;
    internal static bool PageSettingsFooterHeaderPrintOnLastPage = true;

    /// <summary>
    /// Read from the total cell pattern resource, so it is the text of a total cell rather than a
    /// fixed word.
    /// </summary>
    internal static string TotalString = DataBindingWizardResources.TotalCellPattern;

    internal static string TablixColumnGroupNamePattern = DataBindingWizardResources.TablixColumnGroupNamePattern;
    internal static string TablixRowGroupNamePattern = DataBindingWizardResources.TablixRowGroupNamePattern;

    internal static string ChartPlotNamePattern = DataBindingWizardResources.ChartPlotNamePattern;
    internal static string ChartPlotDataCollectionNamePattern = DataBindingWizardResources.ChartPlotDataCollectionNamePattern;
    internal static string GaugeChartLabelText = DataBindingWizardResources.GaugeChartLabelText;
  }
} // namespace GrapeCity.ActiveReports.Design.Win.Internal
