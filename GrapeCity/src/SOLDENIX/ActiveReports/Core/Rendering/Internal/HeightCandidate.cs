namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// A legend column with the height it would reach after taking its next row, and its index;
	/// the column layout picks the candidate with the lowest new height.
	/// </summary>
	internal sealed class HeightCandidate<TColumn, THeight, TIndex>
	{
		public HeightCandidate(TColumn column, THeight newHeight, TIndex columnIndex)
		{
			Column = column;
			NewHeight = newHeight;
			ColumnIndex = columnIndex;
		}

		public TColumn Column { get; }

		public THeight NewHeight { get; }

		public TIndex ColumnIndex { get; }
	}
}
