/*
 * Computes a default width for every column of a tablix. It splits either the tablix's own width
 * or the leftover workspace width evenly, then clamps each share to at least a quarter inch and,
 * on request, at most one inch. All arithmetic is done in twips and the result is returned as a
 * Length in inches.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class ColumnWidthCalculator
	{
		/// <summary>
		/// These bounds are evaluated once when the type loads: 0.25 in is 360 twips and 1 in is
		/// 1440 twips.
		/// </summary>
		private static int MinWidth = (int)new PageReportModel.Length(0.25, PageReportModel.Length.Unit.Inches).ToTwips();
		private static int MaxWidth = (int)new PageReportModel.Length(1, PageReportModel.Length.Unit.Inches).ToTwips();

		internal static PageReportModel.Length CalculateColumnWidth(PageReportModel.Report pageReport, PageReportModel.Length reportWorkspaceWidth, int columnCount, PageReportModel.Length tablixWidth, bool useMaxWidth = false)
		{
			if (columnCount <= 0)
			{
				return PageReportModel.Length.Empty;
			}

			float reportWidth = reportWorkspaceWidth.ToTwips();
			float rowGroupSize = PageReportModel.Length.Empty.ToTwips();
			float availableWidth = ReportLayoutHelper.CalculateReportWorkspaceWidth(pageReport).ToTwips();
			int cellWidth;
			// Without a usable tablix width, the columns share what remains of the workspace after
			// reportWorkspaceWidth is removed. Example: 8640 available minus 5760 used, over 3
			// columns, gives 960 twips each. A zero or negative share is raised to MinWidth below.
			if (tablixWidth.IsUndefined || tablixWidth.IsZero)
			{
				cellWidth = (int)((availableWidth - reportWidth - rowGroupSize) / columnCount);
			}
			else
			{
				// Example: a 2880-twip tablix with 4 columns gives 720 twips per column. Integer
				// truncation drops any remainder.
				cellWidth = (int)(tablixWidth.ToTwips() / columnCount);
			}

			if (cellWidth < MinWidth)
			{
				cellWidth = MinWidth;
			}

			// MaxWidth only applies when useMaxWidth is set, whereas MinWidth always applies.
			if (useMaxWidth && cellWidth > MaxWidth)
			{
				cellWidth = MaxWidth;
			}

			return PageReportModel.Length.FromTwips(cellWidth, PageReportModel.Length.Unit.Inches);
		}
	}
}
