namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	using System.Collections.Generic;
	using PageReportModel;

	/// <summary>
	/// Arranges data to be displayed horizontally and vertically
	/// </summary>
	public interface IList : IDataRegion, IFixedSizeItem
	{
		/// <summary>
		/// Collection of list contents.
		/// </summary>
		IEnumerable<IListContent> Contents { get; }

		/// <summary>
		/// Determines whether the list can grow horizontally after a grouped layout
		/// </summary>
		bool CanGrowHorizontally { get; }

		/// <summary>
		/// Each content cannot grow the list beyond the available space if available white space would been consumed
		/// </summary>
		bool ConsumeWhiteSpace { get; }
	}

	/// <summary>
	/// Arranges data to be displayed horizontally and vertically grouping along rows and columns.
	/// </summary>
	public interface IListGrid : IList
	{
		/// <summary>
		/// Length of side group node, for list with grouping along rows it's columns count, for list with grouping along columns it's rows count.
		/// </summary>
		int RowsOrColumnsCount { get; }

		/// <summary>
		/// Indicates the growth direction for a multiple-group list 
		/// </summary>
		GrowDirection GrowDirection { get; }
	}
}
