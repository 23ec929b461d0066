namespace GrapeCity.ActiveReports.Extensibility.Rendering
{
	/// <summary>
	/// A grid of <c>DataCell</c> objects in a tabular data region.
	/// </summary>
	/// <threadsafety static="true" instance="false" />
	public abstract class DataCellCollection
	{
		/// <summary>
		/// Gets the number of rows in the collection.
		/// </summary>
		public abstract int RowCount { get; }

		/// <summary>
		/// Gets the number of columns in the collection, including one column for each hierarchical child heading.
		/// </summary>
		public abstract int ColumnCount { get; }

		/// <summary>
		/// Gets the count of <see cref="DataCell"/> objects in the collection.
		/// </summary>
		public abstract int Count { get; }

		/// <summary>
		/// Gets the <see cref="DataCell" /> object at a given [<paramref name="row"/>, <paramref name="column"/>] position in the custom data grid.
		/// </summary>
		/// <param name="row">The zero-based row index describing the cell's row position in the grid.</param>
		/// <param name="column">The zero-based column index describing the cell's row position in the grid.</param>
		/// <returns>The <see cref="DataCell"/> at a given row and column.</returns>
		public abstract DataCell this[int row, int column] { get; }

	}

}
