/*
 * A rectangle tagged with the kind of highlight it shows: selection, search hit or selection
 * frame. Only code in the same assembly can construct one.
 */
using System;

namespace GrapeCity.Viewer.Common.Model
{
	public struct HighlightArea
	{
		public enum Type
		{
			Selection,
			Search,
			SelectionFrame
		}

		public readonly Rect Bounds;

		public readonly Type AreaType;

		internal HighlightArea(Rect bounds, Type areaType)
		{
			Bounds = bounds;
			AreaType = areaType;
		}
	}
}
