/*
 * Works out chart dimensions for the report wizard. CalculateChartSize either takes a requested
 * size, falling back to fixed defaults one dimension at a time, or fills the report workspace.
 * Filling the workspace gives the full workspace width and a height that is reduced for page
 * reports. The public height overloads reduce the workspace height by the layout top offset. The
 * private overload used by CalculateChartSize reduces it by the chart's own Top instead.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal;
using Chart = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;

internal static class ChartSizeCalculator
{
	internal static Length GetDefaultHeight()
	{
		// The default height is about 7.4 cm, and GetDefaultWidth gives about 9.7 cm.
		return new Length(7.400000095367432, Length.Unit.Centimeters);
	}

	internal static Length GetDefaultWidth()
	{
		return new Length(9.699999809265137, Length.Unit.Centimeters);
	}

	internal static (Length Width, Length Height) CalculateChartSize(Report report, DesignSize? size, bool useDefaultSize, PageLayoutSettings pageSettings, ReportWizardReportType reportType, Chart chart)
	{
		Length width, height;
		if (useDefaultSize)
		{
			Length defaultWidth = GetDefaultWidth();
			// Each dimension is checked on its own. A requested size of 0 by 5 cm gives 9.7 cm by
			// 5 cm, and no size at all gives both defaults.
			width = (size.HasValue ? ((size.Value.Width <= Length.Zero) ? defaultWidth : size.Value.Width) : defaultWidth);
			Length defaultHeight = GetDefaultHeight();
			height = (size.HasValue ? ((size.Value.Height <= Length.Zero) ? defaultHeight : size.Value.Height) : defaultHeight);
		}
		else
		{
			width = ReportLayoutHelper.CalculateReportWorkspaceWidth(report);
			height = CalculateChartHeight(report, chart, reportType, pageSettings);
		}
		return (width, height);
	}

	internal static Length CalculateChartHeight(Report report, ReportWizardReportType reportType, PageLayoutSettings pageSettings)
	{
		Length val = ReportLayoutHelper.CalculateReportWorkspaceHeight(report);
		// Only page reports lose the top offset and the page-settings deduction. Other report
		// types keep the whole workspace height.
		if (reportType == ReportWizardReportType.Page)
		{
			val -= ReportLayoutHelper.CalculateTopOffset(reportType, pageSettings);
			val = ReportLayoutHelper.ApplyPageSettingsHeightDeduction(val, pageSettings);
		}
		return val;
	}

	internal static Length CalculateChartHeight(ReportWizardReportType reportType, PageLayoutSettings pageSettings)
	{
		// Works the same as the report overload, but the workspace height comes from the page
		// settings alone.
		Length reportWorkspaceHeight = ReportLayoutHelper.CalculateReportWorkspaceHeight(pageSettings);
		if (reportType == ReportWizardReportType.Page)
		{
			reportWorkspaceHeight -= ReportLayoutHelper.CalculateTopOffset(reportType, pageSettings);
			reportWorkspaceHeight = ReportLayoutHelper.ApplyPageSettingsHeightDeduction(reportWorkspaceHeight, pageSettings);
		}
		return reportWorkspaceHeight;
	}

	private static Length CalculateChartHeight(Report report, Chart chart, ReportWizardReportType reportType, PageLayoutSettings pageSettings)
	{
		Length val = ReportLayoutHelper.CalculateReportWorkspaceHeight(report);
		if (reportType == ReportWizardReportType.Page)
		{
			// Subtracting the chart's Top makes the chart end at the bottom of the workspace, so
			// Top must already be set.
			val -= ((ReportItem)chart).Top;
			val = ReportLayoutHelper.ApplyPageSettingsHeightDeduction(val, pageSettings);
		}
		return val;
	}
}
