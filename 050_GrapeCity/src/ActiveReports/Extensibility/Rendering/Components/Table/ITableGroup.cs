/*
 * Group level of a table, linked back to its table. It holds subgroups, header and footer rows and
 * detail sections, so groups form a tree under ITable.TableGroups. It also carries data-collection
 * and export names, a page break location and end-section handling. Keep-together and
 * orphaned-footer switches complete it.
 */
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table
{
	public interface ITableGroup : IToggleReceiver, IDocumentMapItem, ISectionRegion
	{
		ITable Table { get; }
		IItemCollection<ITableGroup> SubGroups { get; }
		ITableHeaderFooterRows Header { get; }
		ITableHeaderFooterRows Footer { get; }
		IItemCollection<ITableDetail> Details { get; }
		string DataCollectionName { get; }
		string DataElementName { get; }
		PageBreakLocation PageBreak { get; }
		GrapeCity.ActiveReports.Layout.EndSection EndSection { get; }
		DataElementOutput DetailDataElementOutput { get; }
		string DetailDataCollectionName { get; }
		string DetailDataElementName { get; }
		bool KeepTogether { get; }
		bool PreventOrphanedFooter { get; }
	}
}
