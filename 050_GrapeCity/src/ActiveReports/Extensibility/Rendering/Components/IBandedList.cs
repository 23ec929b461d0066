using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Arranges data into lists with optional headers and footers for each data item.
	/// </summary>
	public interface IBandedList : IOverflowItem, ISectionRegion, IPageRegion, IFixedSizeItem
	{
		/// <summary>
		/// The optional header band of this list.
		/// </summary>
		IHeaderBand Header { get; }

		/// <summary>
		/// The optional footer band of this list.
		/// </summary>
		IFooterBand Footer { get; }

		/// <summary>
		/// Indicates whether the header is printed at the bottom of a page if there is no room for at least one other detail band
		/// </summary>
		bool PreventOrphanedHeader { get; }

		/// <summary>
		/// Indicates whether the footer is printed at the top of a page if there is no room for at least one detail band.
		/// </summary>
		bool PreventOrphanedFooter { get; }

		/// <summary>
		/// The collection of the grouping nodes of this list.
		/// </summary>
		IItemCollection<BandedList.IBandedListGroup> Groups { get; }

		/// <summary>
		/// The collection of detail band(s) of this list.
		/// </summary>
		IItemCollection<IBand> Details { get; }

		/// <summary>
		/// Each band cannot grow the list beyond the available space if available white space would have been consumed.
		/// </summary>
		bool ConsumeWhiteSpace { get; }
	}
}
