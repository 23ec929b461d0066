/*
 * Collects the defaults shared by the table and chart builders: caption and expression patterns
 * read from localized resources on each access, plus fixed sizes and text box settings.
 */
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
	internal static class ReportDefaults
	{
		/// <summary>
		/// A composite format string; the group header fills it with the humanized field caption
		/// and the field expression without a leading '='.
		/// </summary>
		internal static string HeaderFieldExpressionValuePattern => AIReportingResources.HeaderFieldExpressionValuePattern;

		internal static string CountSummaryExpressionValuePattern => AIReportingResources.CountSummaryExpressionValuePattern;

		internal static string MaxSummaryExpressionValuePattern => AIReportingResources.MaxSummaryExpressionValuePattern;

		internal static string MinSummaryExpressionValuePattern => AIReportingResources.MinSummaryExpressionValuePattern;

		internal static string SumSummaryExpressionValuePattern => AIReportingResources.SumSummaryExpressionValuePattern;

		internal static string AvgSummaryExpressionValuePattern => AIReportingResources.AvgSummaryExpressionValuePattern;

		internal static string TableGroupNamePattern => AIReportingResources.TableGroupNamePattern;

		internal static string TotalString => AIReportingResources.TotalString;

		internal static string TablixColumnGroupNamePattern => AIReportingResources.TablixColumnGroupNamePattern;

		internal static string TablixRowGroupNamePattern => AIReportingResources.TablixRowGroupNamePattern;

		internal static string AxesXStubCaption => AIReportingResources.AxesXStubCaption;

		internal static string AxesYStubCaption => AIReportingResources.AxesYStubCaption;

		internal static string GaugeChartLabelText => AIReportingResources.GaugeChartLabelText;

		internal static string ChartPlotDataCollectionNamePattern => AIReportingResources.ChartPlotDataCollectionNamePattern;

		internal static string ChartPlotNamePattern => AIReportingResources.ChartPlotNamePattern;

		/// <summary>
		/// Stored in inches and converted to the configured measurement units each time a table row
		/// is created.
		/// </summary>
		internal static readonly Length RowHeight = new Length(0.25, Length.Unit.Inches);
		/// <summary>
		/// Every column the table builder sizes gets this width, whether it is newly added or
		/// already present.
		/// </summary>
		internal static readonly Length ColumnWidth = new Length(0.25, Length.Unit.Inches);

		/// <summary>
		/// The default chart size is 7.4 cm high by 9.7 cm wide.
		/// </summary>
		internal static readonly Length DefaultChartHeight = new Length(7.4f, Length.Unit.Centimeters);
		internal static readonly Length DefaultChartWidth = new Length(9.7f, Length.Unit.Centimeters);

		internal static readonly bool TextBoxCanGrow = true;
		/// <summary>
		/// Padding is given as a size string in points.
		/// </summary>
		internal static readonly string TextBoxPadding = "2pt";
	}
}
