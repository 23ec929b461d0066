/*
 * Keeps a list of interactive entries that rendering fills and hit testing reads; Reset empties it
 * before it is refilled.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Rendering.Components;
using System.Linq;
using System.Drawing;
#nullable enable

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal class ActionCollector : IInteractivityProvider
	{
		private readonly List<ActionEntry> _actions = new List<ActionEntry>();

		public void AddAction(ActionEntry actionInfo)
		{
			_actions.Add(actionInfo);
		}

		public IEnumerable<InteractiveArea> HitTest(PointF point)
		{
			// A cheap rectangle test runs first, then the exact region test; overlapping entries
			// can yield several areas for one point.
			return _actions.Where(x => x.Rect.Contains(point)).SelectMany(x => x.Actions).Where(x => x.Region.IsVisible(point));
		}

		public void Reset()
		{
			_actions.Clear();
		}
	}
}
