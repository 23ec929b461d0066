/*
 * Chooses a chart's width and height. When a requested size is used, each dimension takes the
 * request if it is positive and a fixed default otherwise. Otherwise the width is the report
 * workspace width and the height is the workspace height. For page reports that height is reduced
 * by the chart's top offset and by the information text boxes the page settings turn on.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
	using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
	using Chart = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;
	internal static class ChartSizeCalculator
	{
		internal static Length GetDefaultHeight()
		{
			return new Length(7.400000095367432, Length.Unit.Centimeters);
		}

		internal static Length GetDefaultWidth()
		{
			return new Length(9.699999809265137, Length.Unit.Centimeters);
		}

		internal static (Length Width, Length Height) CalculateChartSize(Report report, DesignSize? size, bool useRequestedSize, PageSettingsModel pageSettings, ReportWizardReportType reportType, Chart chart)
		{
			Length length;
			Length length2;
			if (useRequestedSize)
			{
				Length defaultWidth = GetDefaultWidth();
				// For example, a requested width of zero or a null size gives the default of about
				// 9.7 cm, while a positive width is used as given.
				length2 = ((size != null) ? ((size.Value.Width <= Length.Zero) ? defaultWidth : size.Value.Width) : defaultWidth);
				Length defaultHeight = GetDefaultHeight();
				length = ((size != null) ? ((size.Value.Height <= Length.Zero) ? defaultHeight : size.Value.Height) : defaultHeight);
			}
			else
			{
				length2 = ReportLayoutHelper.CalculateReportWorkspaceWidth(report);
				length = ChartSizeCalculator.CalculateChartHeight(report, chart, reportType, pageSettings);
			}

			return (length2, length);
		}

		private static Length CalculateChartHeight(Report report, Chart chart, ReportWizardReportType reportType, PageSettingsModel pageSettings)
		{
			Length length = ReportLayoutHelper.CalculateReportWorkspaceHeight(report);
			bool flag = reportType == ReportWizardReportType.Page;
			if (flag)
			{
				// Only page reports subtract the top offset and text box heights; other report
				// types keep the full workspace height.
				length -= chart.Top;
				bool flag2 = pageSettings != null;
				if (flag2)
				{
					bool showReportName = pageSettings.ShowReportName;
					if (showReportName)
					{
						// The report name takes three information text box heights and the date or
						// page numbers two more. With all of them shown, the height drops by five
						// box heights plus chart.Top.
						length -= ReportDefaults.InformationTextBoxHeight + ReportDefaults.InformationTextBoxHeight + ReportDefaults.InformationTextBoxHeight;
					}

					bool tmp = pageSettings.ShowCurrentDate || pageSettings.ShowPageNumbers;
					if (tmp)
					{
						length -= ReportDefaults.InformationTextBoxHeight + ReportDefaults.InformationTextBoxHeight;
					}
				}
			}

			return length;
		}
	}
}
