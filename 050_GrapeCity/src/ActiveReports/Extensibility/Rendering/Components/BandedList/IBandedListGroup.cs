using System;
using GrapeCity.ActiveReports.Layout;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.BandedList
{
	/// <summary>
	/// Represents a banded list group node.
	/// </summary>
	public interface IBandedListGroup : ISectionRegion
	{
		/// <summary>
		/// Name of the <see cref="IBandedListGroup"/>.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Optional <see cref="IHeaderBand"/> of the group.
		/// </summary>
		IHeaderBand GroupHeader { get; }

		/// <summary>
		/// Optional <see cref="IFooterBand"/> of the group.
		/// </summary>
		IFooterBand GroupFooter { get; }

		/// <summary>
		/// Identifies whether a PageBreak should be inserted before or after the group.
		/// </summary>
		PageBreakLocation PageBreak { get; }

		/// <summary>
		/// Identifies whether a page or column break should be inserted after the group.
		/// </summary>
		EndSection EndSection { get; }

		/// <summary>
		/// Identifies whether the group should not be rendered.
		/// </summary>
		bool Hidden { get; }

		/// <summary>
		/// Identifies whether the group and detail bands should be kept on one page.
		/// </summary>
		bool KeepTogether { get; }

		/// <summary>
		/// Identifies whether the header can be printed at the bottom of a page if there is not enough room for the detail.
		/// </summary>
		bool PreventOrphanedHeader { get; }

		/// <summary>
		/// Identifies whether the footer can be printed at the top of a page before the required detail.
		/// </summary>
		bool PreventOrphanedFooter { get; }

		/// <summary>
		/// Identifies whether the group contains a list of child groups.
		/// </summary>
		IItemCollection<IBandedListGroup> SubGroups { get; }

		/// <summary>
		/// Identifies whether the group contains a <see cref="IBand"/> collection.
		/// </summary>
		IItemCollection<IBand> Details { get; }

		/// <summary>
		/// Identifies the data collection name of the group.
		/// </summary>
		string DataCollectionName { get; }

		/// <summary>
		/// Gets custom rendering data element name.
		/// </summary>
		string DataElementName { get; }

		/// <summary>
		/// Gets custom rendering data element style.
		/// </summary>
		DataElementOutput DataElementOutput { get; }
	}

	/// <summary>
	/// Controls whether a group, detail and header/footer shall be contained on the same page.
	/// </summary>
	/// <remarks><see cref="GroupKeepTogether"/> is ignored if <see cref="IBand.KeepTogether"/> is set to <code>true</code>.</remarks>
	[Obsolete("This is not used anywhere, and should be removed")]
	public enum GroupKeepTogether
	{
		/// <summary>
		/// No keep together control is applied.
		/// </summary>
		None = 0,

		/// <summary>
		/// The entire group, including both the header and footer will be kept on the same page.
		/// </summary>
		All = 1,

		/// <summary>
		/// Only the first detail has to be together with the header and footer.
		/// </summary>
		FirstDetail = 2,

		/// <summary>
		/// Only the last detail has to be together with the header and footer.
		/// </summary>
		LastDetail = 3,
	}
}
