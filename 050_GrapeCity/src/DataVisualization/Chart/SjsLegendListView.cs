/*
 * Lays out a legend list against one edge of a container and hit-tests it with scrolling. The
 * position given at construction sets both the stacking axis, through _isVertical, and the edge
 * that _layoutRectangle pins the list to. _suggestedOrientation reports that axis, and sizes
 * arrive unchanged because _inflateLegendSize only copies them.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class SjsLegendListView : _BaseLegendListView
	{
		private readonly SjsLegendPosition position;
		public SjsLegendListView(ILegendLayerView legendLayerView, List<ILegendView> legendViews, SjsLegendPosition position) : base(legendLayerView, legendViews)
		{
			this.position = position;
		}
		/// <summary>
		/// Left, Right and TopRight stack entries vertically; Top, Bottom and any other position
		/// stack them horizontally.
		/// </summary>
		protected override bool _isVertical()
		{
			switch (this.position)
			{
			case SjsLegendPosition.Left:
			case SjsLegendPosition.Right:
			case SjsLegendPosition.TopRight:
				return true;
			default:
				return false;
			}
		}
		public Orientation _suggestedOrientation()
		{
			if (this._isVertical())
			{
				return Orientation.Vertical;
			}
			return Orientation.Horizontal;
		}
		protected override void _layoutRectangle(List<ISize> originalSizes, List<ISize> sizes, List<ILegendView> views, IRectangle containerRect, double allSpace)
		{
			// theSpace starts at allSpace and adds each entry's extent along the stacking axis,
			// without margins, while num keeps the largest cross-axis extent with margins; e.g.
			// vertical, allSpace 0, entries 50x20 and 40x30 with 5+5 side margins give 50 and 60.
			double theSpace = allSpace;
			double num = 0.0;
			int length = views.Count;
			int i = 0;
			while (i < length)
			{
				ILegendView legendView = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<ILegendView>(views, i);
				ISize size2 = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get<ISize>(sizes, i);
				IMarginOption mdr = legendView._margin();
				if (this._isVertical())
				{
					theSpace += size2.height;
					num = System.Math.Max(size2.width + mdr.left + mdr.right, num);
				}
				else
				{
					theSpace += size2.width;
					num = System.Math.Max(size2.height + mdr.top + mdr.bottom, num);
				}
				i++;
			}
			// The stacked length is capped at the container, so a 100-high container turns the
			// example into a 60x50 size.
			ISize size;
			if (!this._isVertical())
			{
				size = new Size(System.Math.Min(theSpace, containerRect.width), num);
			}
			else
			{
				size = new Size(num, System.Math.Min(theSpace, containerRect.height));
			}
			SjsLegendPosition sjsLegendPosition = this.position;
			IRectangle rectangle = containerRect.clone();
			// Only the edge-facing dimension is replaced, so Left and Right keep the full
			// container height; TopRight also takes the capped height, and other positions keep
			// the whole container.
			switch (sjsLegendPosition)
			{
			case SjsLegendPosition.Left:
				rectangle.width = size.width;
				break;
			case SjsLegendPosition.Top:
				rectangle.height = size.height;
				break;
			case SjsLegendPosition.Right:
				rectangle.left = containerRect.right - size.width;
				rectangle.width = size.width;
				break;
			case SjsLegendPosition.Bottom:
				rectangle.height = size.height;
				rectangle.top = containerRect.bottom - size.height;
				break;
			case SjsLegendPosition.TopRight:
				rectangle.left = containerRect.right - size.width;
				rectangle.width = size.width;
				rectangle.height = size.height;
				break;
			}
			this._updateRectangle(rectangle);
		}
		protected override ISize _inflateLegendSize(ISize origin, ILegendOption option)
		{
			return origin.clone();
		}
		public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
		{
			if (this._zLevel != currentZLevel)
			{
				return null;
			}
			// Scroll offsets move the point into content coordinates.
			return this._hitTestContent(new Point(this._getScrollX() + point.x, this._getScrollY() + point.y), currentZLevel, prediction);
		}
	}
}
