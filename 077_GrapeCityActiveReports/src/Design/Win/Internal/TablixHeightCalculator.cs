/*
 * Estimates a tablix height from the report's usable workspace and the number of grouping and
 * aggregate rows. It also returns the height of one such row. For page reports the tablix top and
 * the information text boxes are subtracted from the workspace first. The height is capped at the
 * workspace and rounded down to a whole multiple of the per-row height.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.PageReportModel;
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class TablixHeightCalculator
	{
		private static Length CalculateTablixHeight(int reportWorkspaceHeight, int rowCount, int summaryRowCount)
		{
			float defaultRowHeight = (float)ReportDefaults.RowHeight.ToTwips();
			// Integer division: a 1440-twip summary row and 3 rows give 480. The result is then
			// raised to the default row height if smaller.
			float rowHeight = ((summaryRowCount == 0 || rowCount == 0) ? defaultRowHeight : (float)(summaryRowCount / rowCount));
			rowHeight = Math.Max(rowHeight, defaultRowHeight);
			// The row height is truncated to whole twips before multiplying, and the product is
			// capped at the workspace height.
			float height = (float)(rowCount * (int)rowHeight);
			height = ((height > (float)reportWorkspaceHeight) ? ((float)reportWorkspaceHeight) : height);
			return Length.FromTwips(height, Length.Unit.Inches);
		}

		internal static Length CalculateTablixHeight(Report report, Tablix tablix, int rowsGroupingCount, int rowsAggregateFunctionsCount, ReportWizardReportType reportType, PageSettingsModel tableWizardDetailsSettings, Length detailsSummaryRowHeight, out Length oneRowHeightInTitlesAndRowsAggregateRows)
		{
			Length workspaceHeight = ReportLayoutHelper.CalculateReportWorkspaceHeight(report);
			if (reportType == ReportWizardReportType.Page)
			{
				workspaceHeight -= tablix.Top;
				if (tableWizardDetailsSettings != null)
				{
					if (tableWizardDetailsSettings.ShowReportName)
					{
						// Showing the report name reserves three information text box heights, and
						// date or page numbers reserve two more.
						workspaceHeight -= ReportDefaults.InformationTextBoxHeight + ReportDefaults.InformationTextBoxHeight + ReportDefaults.InformationTextBoxHeight;
					}
					if (tableWizardDetailsSettings.ShowCurrentDate || tableWizardDetailsSettings.ShowPageNumbers)
					{
						workspaceHeight -= ReportDefaults.InformationTextBoxHeight + ReportDefaults.InformationTextBoxHeight;
					}
				}
			}
			if (!workspaceHeight.IsValid)
			{
				workspaceHeight = Length.Empty;
			}
			int rowCount = rowsGroupingCount + rowsAggregateFunctionsCount;
			Length tablixHeight = CalculateTablixHeight((int)workspaceHeight.ToTwips(), rowCount, (int)detailsSummaryRowHeight.ToTwips());
			// With 2000 twips and 3 rows the per-row height is 666, so 1998 is returned. With zero
			// rows it is 0 and tablixHeight is returned unchanged.
			oneRowHeightInTitlesAndRowsAggregateRows = Length.FromTwips((rowCount > 0) ? ((int)tablixHeight.ToTwips() / rowCount) : 0, Length.Unit.Inches);
			if (oneRowHeightInTitlesAndRowsAggregateRows.IsZero || oneRowHeightInTitlesAndRowsAggregateRows.IsUndefined)
			{
				return tablixHeight;
			}
			return Length.Multiply(oneRowHeightInTitlesAndRowsAggregateRows, rowCount);
		}
	}
}
