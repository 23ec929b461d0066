/*
 * Table group that can receive toggles, appears in the document map, and can prevent an orphaned
 * header.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Table;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IRenderedTableGroup : ITableGroup, IToggleReceiver, IDocumentMapItem, ISectionRegion
	{
		bool PreventOrphanedHeader { get; }
	}
}
