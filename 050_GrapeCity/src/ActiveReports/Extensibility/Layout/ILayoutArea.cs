/*
 * Node of a layout tree: position and size, the content range it shows, first and last flags for
 * each split direction, children, parent and page links, the report item and a list of interactive
 * areas.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Map;
using InteractiveArea = GrapeCity.ActiveReports.Rendering.Components.InteractiveArea;

namespace GrapeCity.ActiveReports.Extensibility.Layout
{
	public interface ILayoutArea
	{
		float Left { get; }

		float Top { get; }

		float Width { get; }

		float Height { get; }

		IContentRange ContentRange { get; }

		bool IsFirstHorizontally { get; }

		bool IsLastHorizontally { get; }

		bool IsFirstVertically { get; }

		bool IsLastVertically { get; }

		IReadOnlyList<ILayoutArea> Children { get; }

		ILayoutPage Page { get; }

		ILayoutArea Parent { get; }

		string Name { get; }

		Extensibility.Rendering.Components.IReportItem ReportItem { get; }

		/// <summary>
		/// Typed as IList rather than a read-only list, so callers can add areas.
		/// </summary>
		IList<InteractiveArea> InteractivityAreas { get; }
	}
}
