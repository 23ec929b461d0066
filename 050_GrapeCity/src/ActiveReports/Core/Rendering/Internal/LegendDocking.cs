/*
 * Extension methods that turn a map sub-item's optional location and size into a rectangle in
 * twips relative to its container. A null MapLocation means docked, and a null MapSize means
 * auto-size. In either case the values become zero and take the percent branch, giving a zero
 * offset or zero size. Percent values are scaled against containerBounds, and absolute units go
 * through ToUiLengthUnit.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.PageReportModel;
using Map = GrapeCity.ActiveReports.PageReportModel.Map;
using MapUnit = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.MapUnit;
using IMapDockableSubItem = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.IMapDockableSubItem;
using IMapSubItem = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.IMapSubItem;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class LegendDocking
	{
		public static bool IsDocked(this IMapSubItem item)
		{
			return item.MapLocation == null;
		}

		public static bool HasAutoSize(this IMapSubItem item)
		{
			return item.MapSize == null;
		}

		public static RectangleF GetBounds(this IMapSubItem mapSubItem, RectangleF containerBounds)
		{
			var left = mapSubItem.IsDocked() ? 0 : mapSubItem.MapLocation.Left;
			var top = mapSubItem.IsDocked() ? 0 : mapSubItem.MapLocation.Top;
			var width = mapSubItem.HasAutoSize() ? 0 : mapSubItem.MapSize.Width;
			var height = mapSubItem.HasAutoSize() ? 0 : mapSubItem.MapSize.Height;

			Length x, y;
			if (mapSubItem.IsDocked() || mapSubItem.MapLocation.Unit == MapUnit.Percent)
			{
				// The container size is treated as twips. For example, a width of 2880 and left 50
				// gives 2880 * 0.5 = 1440 twips.
				x = Length.FromTwips((float) (containerBounds.Width * (left / 100.0)), Length.Unit.Inch);
				y = Length.FromTwips((float) (containerBounds.Height * (top / 100.0)), Length.Unit.Inch);
			}
			else
			{
				x = new Length(left, mapSubItem.MapLocation.Unit.ToUiLengthUnit());
				y = new Length(top, mapSubItem.MapLocation.Unit.ToUiLengthUnit());
			}

			Length w, h;
			if (mapSubItem.HasAutoSize() || mapSubItem.MapSize.Unit == MapUnit.Percent)
			{
				w = Length.FromTwips((float) (containerBounds.Width * (width / 100.0)), Length.Unit.Inch);
				h = Length.FromTwips((float) (containerBounds.Height * (height / 100.0)), Length.Unit.Inch);
			}
			else
			{
				w = new Length(width, mapSubItem.MapSize.Unit.ToUiLengthUnit());
				h = new Length(height, mapSubItem.MapSize.Unit.ToUiLengthUnit());
			}

			// Left and top are not offset by containerBounds.X or Y, so the rectangle is relative
			// to the container's origin.
			return new RectangleF(x.ToTwips(), y.ToTwips(), w.ToTwips(), h.ToTwips());
		}

		/// <summary>
		/// Percent has no case and would throw, but GetBounds only calls this after ruling Percent
		/// out.
		/// </summary>
		static Length.Unit ToUiLengthUnit(this MapUnit unit)
		{
			switch (unit)
			{
				case MapUnit.Inch:
					return Length.Unit.Inch;
				case MapUnit.Centimeter:
					return Length.Unit.Centimeter;
				case MapUnit.Millimeter:
					return Length.Unit.Millimeter;
				case MapUnit.Pica:
					return Length.Unit.Pica;
				case MapUnit.Point:
					return Length.Unit.Point;
				default:
					throw new ArgumentException(nameof(unit));
			}
		}
	}
}
