/*
 * Holds the first and last column and row indices of a block of grid cells, fixed once built, plus
 * a settable flag for whether the block is spanned.
 */
namespace GrapeCity.ActiveReports.Core.Export.Html.Page.Elements
{
	internal struct CellRange
	{
		private readonly int lastColumn;
		private readonly int lastRow;
		private readonly int firstRow;
		private readonly int firstColumn;

		/// <summary>
		/// Takes columns before rows, and always starts IsSpanned as false.
		/// </summary>
		public CellRange(int firstColumn, int firstRow, int lastColumn, int lastRow)
		{
			this.firstRow = firstRow;
			this.firstColumn = firstColumn;
			this.lastRow = lastRow;
			this.lastColumn = lastColumn;
			this.IsSpanned = false;
		}

		public int LastRow => lastRow;
		public int LastColumn => lastColumn;
		public int FirstRow => firstRow;
		public int FirstColumn => firstColumn;
		public bool IsSpanned { get; set; }
	}
}
