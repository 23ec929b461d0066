using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Extensibility.Rendering
{
	/// <summary>
	/// Provides read-access to data that describes a region with a custom renderer.
	/// </summary>
	/// <remarks>
	/// Customized data provides access to a read-only table consisting of values with
	/// different calculated sizes.  The region is broken into a rectangular grid, with
	/// possibly varying cell heights and widths.  The individual cells may or may not
	/// contain data values.
	/// </remarks>
	/// <threadsafety static="true" instance="false" />
	public abstract class CustomData
	{
		/// <summary>
		/// Gets the grid of <see cref="DataCell"/> objects.
		/// </summary>
		public abstract DataCellCollection DataCells { get; }

		/// <summary>
		/// Gets a DataColumnGroupCollection containing members along the horizontal
		/// edge of the custom data region.
		/// </summary>
		/// <remarks>
		/// This grouping describes the collection of members to the “right” of the
		/// custom data region.  There may not always be data for every cell.
		/// </remarks>
		public abstract DataGroupingCollection DataColumnGroupings { get; }

		/// <summary>
		/// Gets a DataGroupingCollection that represents the member hierarchy along the
		/// vertical edge of the custom data region.
		/// </summary>
		/// <remarks>
		/// This grouping describes the collection of members below this custom data region.
		/// There may not always be data for every grouping.
		/// </remarks>
		public abstract DataGroupingCollection DataRowGroupings { get; }

		/// <summary>
		/// Returns true if the data set attached to the parent DataRegion has no rows.
		/// </summary>
		/// <remarks>
		/// If the parent DataRegion includes a NoRowsCollection definition, RenderingExtensions can use NoRows
		/// to determine which rows of the DataCells grid to display.
		/// </remarks>
		public abstract bool NoRows { get; }
	}
}
