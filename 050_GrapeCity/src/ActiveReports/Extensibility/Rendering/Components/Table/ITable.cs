/*
 * Read-only table data region: header and footer rows, groups, detail sections, columns, detail
 * export settings, and switches for new grouping sections, horizontal growth and orphaned footers.
 */
using System;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table
{
	public interface ITable : IDataRegion, IFixedSizeItem
	{
		ITableHeaderFooterRows Header { get; }
		ITableHeaderFooterRows Footer { get; }
		IItemCollection<ITableGroup> TableGroups { get; }
		IItemCollection<ITableDetail> Details { get; }
		IItemCollection<ITableColumn> Columns { get; }
		DataElementOutput DetailDataElementOutput { get; }
		string DetailDataCollectionName { get; }
		string DetailDataElementName { get; }
		bool NewGroupingSection { get; }
		bool CanGrowHorizontally { get; }
		/// <summary>
		/// Marked obsolete; its message names RepeatBlankRows as the replacement.
		/// </summary>
		[Obsolete("This property is obsolete. Use RepeatBlankRows instead.")]
		bool RepeatToFill { get; }
		bool PreventOrphanedFooter { get; }
	}
}
