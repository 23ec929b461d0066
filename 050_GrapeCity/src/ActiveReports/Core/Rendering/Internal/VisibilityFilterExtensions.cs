/*
 * Keeps the items of a sequence that are visible, or hidden but tied to a toggle when asked.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.Layout.GridStructs;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	static class VisibilityFilterExtensions
	{
		public static IEnumerable<T> VisibilityFilter<T>(this IEnumerable<T> seq, bool includeCollapsible = false)
		{
			return seq.Select(x => new {item = x, r = x as IToggleReceiver})
				.Where(x => x.r == null || !x.r.Hidden || (includeCollapsible && !string.IsNullOrEmpty(x.r.ToggleItem)))
				.Select(x => x.item);
		}
	}
}
