/*
 * Pairs a bounding rectangle with the interactive areas inside it, so hit tests can reject a point
 * before testing each region.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Rendering.Components;
using System.Drawing;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal class ActionEntry
	{
		public IReadOnlyList<InteractiveArea> Actions { get; }

		public RectangleF Rect { get; }

		public ActionEntry(IList<InteractiveArea> layoutAreaInteractivityAreas, RectangleF rect)
		{
			// Copies the caller's list, so later changes to it don't reach the entry.
			Actions = new List<InteractiveArea>(layoutAreaInteractivityAreas).AsReadOnly();
			Rect = rect;
		}
	}
}
