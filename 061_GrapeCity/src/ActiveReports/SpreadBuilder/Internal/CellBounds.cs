namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    /// <summary> A structure holding the first and last row and column of a cell range.</summary>
    internal struct CellBounds 
	{
		/// <summary>
		/// Value type: reading a CellBounds gives a copy, so setting a property on that copy does
		/// not change the stored one.
		/// </summary>
		private int firstRow;
		private int lastRow;
		private int firstColumn;
		private int lastColumn;
		
		internal int FirstRow
		{
			get
			{
				return firstRow;
			}
			
			set
			{
				firstRow = value;
			}
			
		}
		internal int LastRow
		{
			get
			{
				return lastRow;
			}
			
			set
			{
				lastRow = value;
			}
			
		}
		internal int FirstColumn
		{
			get
			{
				return firstColumn;
			}
			
			set
			{
				firstColumn = value;
			}
			
		}
		internal int LastColumn
		{
			get
			{
				return lastColumn;
			}
			
			set
			{
				lastColumn = value;
			}
			
		}
	}
}
