/*
 * Computes a tablix height from the number of column header levels plus body rows, giving each the
 * default row height, and returns the per-row height through an out parameter.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
	/// <summary>
	/// Methods for calculating the size of the header components.
	/// </summary>
	internal static class TablixHeightCalculator
	{
		private static Length CalculateTablixHeight(int rows)
		{
			var rowSize = (float)ReportDefaults.RowHeight.ToTwips();
			return Length.FromTwips(rows * (int)rowSize, Length.Unit.Inches);
		}

		internal static Length CalculateTablixHeight(Tablix tablix, int columnLevelsCount, int rowsCount, out Length rowHeight)
		{
			int rows = columnLevelsCount + rowsCount;
			var tablixHeight = CalculateTablixHeight(rows);
			// Example: with a 360-twip default, 2 levels plus 3 rows give 1800 twips and a row
			// height of 360. Zero rows give a zero row height, and tablixHeight is returned
			// directly.
			rowHeight = Length.FromTwips(rows > 0 ? (int)tablixHeight.ToTwips() / rows : 0, Length.Unit.Inches);
			if (rowHeight.IsZero || rowHeight.IsUndefined)
				return tablixHeight;

			return Length.Multiply(rowHeight, rows);
		}
	}
}
