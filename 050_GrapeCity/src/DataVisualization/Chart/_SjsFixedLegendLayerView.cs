/*
 * Legend layer that can carry an extra legend list next to the base layer's legend views.
 * Disposal, view collection, rendering and layout run the base first and then the list when one
 * exists, while hit testing asks the list first and falls back to the base. Layout reduces the
 * base result by the list's size, but returns the untouched input rectangle unless the option asks
 * for the legend not to overlap the chart.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _SjsFixedLegendLayerView : _FixedLegendLayerView
	{
		private readonly ISjsLegendViewManagerOption viewManagerOption;
		private readonly ILegendListView listView;
		public ISjsLegendViewManagerOption _option()
		{
			return this.viewManagerOption;
		}
		public override void dispose()
		{
			base.dispose();
			if (this.listView != null)
			{
				this.listView.dispose();
			}
		}
		public override List<ILegendView> _getLegendViews()
		{
			if (this.listView == null)
			{
				return base._getLegendViews();
			}
			// The list's views are appended after the base layer's views.
			List<ILegendView> list = base._getLegendViews();
			GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<ILegendView>(list, GrapeCity.DataVisualization.TypeScript.ArrayExtension.toArray<ILegendView>(this.listView._legendViews()));
			return list;
		}
		public override void _render(IRender render, IRenderContext context)
		{
			base._render(render, context);
			if (this.listView != null)
			{
				this.listView._render(render, context);
			}
		}
		public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
		{
			if (this._zLevel != currentZLevel)
			{
				return null;
			}
			if (this.listView == null)
			{
				return base._hitTest(point, currentZLevel, prediction);
			}
			HitTestResult hitTestResult = this.listView._hitTest(point, currentZLevel, prediction);
			if (hitTestResult == null)
			{
				return base._hitTest(point, currentZLevel, prediction);
			}
			return hitTestResult;
		}
		public override IRectangle _layout(IRender render, IRectangle rectangle, IRenderContext context)
		{
			IRectangle result = base._layout(render, rectangle, context);
			ILegendListView legendListView = this.listView;
			if (legendListView != null)
			{
				legendListView._layout(render, result, context);
				// A list using under 30% of the available height counts as a band, so its height
				// is taken from the top; e.g. 40 of 200 gives 0.2. A zero available height gives
				// Infinity or NaN and takes the width branch.
				if (legendListView._getRectangle().height / rectangle.height < 0.3)
				{
					result.top += legendListView._getRectangle().height;
					result.height -= legendListView._getRectangle().height;
				}
				else
				{
					// Otherwise the list runs beside the plot, so the width is reduced by the list width.
					result.width -= legendListView._getRectangle().width;
				}
			}
			if (!this._option().showLegendWithoutOverlappingChart)
			{
				return rectangle;
			}
			return result;
		}
	}
}
