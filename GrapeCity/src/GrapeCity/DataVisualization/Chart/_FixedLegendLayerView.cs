/*
 * Lays out up to four legend list views (left, right, top and bottom) around a plot area view.
 * Each list view comes from a builder the caller supplies, or from a default fixed builder for
 * that side. _layout takes each side's space out of the given rectangle and returns what is left
 * for the plot. Rendering and hit testing run only when the z level matches this view's z level.
 * Hit testing checks the sides in the reverse order of layout.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _FixedLegendLayerView : _BaseView<IPlotAreaView>, ILegendLayerView
	{
		private readonly ILegendListView _leftLegendListView;

		private readonly ILegendListView _rightLegendListView;

		private readonly ILegendListView _topLegendListView;

		private readonly ILegendListView _bottomLegendListView;

		/// <summary>
		/// Creates a new instance of _FixedLegendLayerView.
		/// </summary>
		/// <param name="plotAreaView">The plot area view.</param>
		/// <param name="legendViews">The legend views.</param>
		/// <param name="leftLegendListViewBuilder">The legend list view builder on left.</param>
		/// <param name="rightLegendListViewBuilder">The legend list view builder on right.</param>
		/// <param name="topLegendListViewBuilder">The legend list view builder on top.</param>
		/// <param name="bottomLegendListViewBuilder">The legend list view builder on bottom.</param>
		public _FixedLegendLayerView(
			IPlotAreaView plotAreaView,
			List<ILegendView> legendViews,
			ILegendListViewBuilder leftLegendListViewBuilder = null,
			ILegendListViewBuilder rightLegendListViewBuilder = null,
			ILegendListViewBuilder topLegendListViewBuilder = null,
			ILegendListViewBuilder bottomLegendListViewBuilder = null)
			: base(plotAreaView)
		{
			// Every builder gets this layer and the whole legendViews list. Each field is
			// null-checked later, so a builder that returns null simply leaves that side out.
			this._leftLegendListView = (leftLegendListViewBuilder ?? new FixedLegendListViewBuilder(
				LegendPosition.Left))._buildLegendListView(this, legendViews);
			this._rightLegendListView = (rightLegendListViewBuilder ?? new FixedLegendListViewBuilder(
				LegendPosition.Right))._buildLegendListView(this, legendViews);
			this._topLegendListView = (topLegendListViewBuilder ?? new FixedLegendListViewBuilder(
				LegendPosition.Top))._buildLegendListView(this, legendViews);
			this._bottomLegendListView = (bottomLegendListViewBuilder ?? new FixedLegendListViewBuilder(
				LegendPosition.Bottom))._buildLegendListView(this, legendViews);
		}

		public virtual List<ILegendView> _getLegendViews()
		{
			// Gathers the legend views of all present sides in the order left, right, top, bottom.
			var legendViews = new List<ILegendView>();
			if (this._leftLegendListView != null)
			{
				legendViews.push(this._leftLegendListView._legendViews().toArray());
			}
			if (this._rightLegendListView != null)
			{
				legendViews.push(this._rightLegendListView._legendViews().toArray());
			}
			if (this._topLegendListView != null)
			{
				legendViews.push(this._topLegendListView._legendViews().toArray());
			}
			if (this._bottomLegendListView != null)
			{
				legendViews.push(this._bottomLegendListView._legendViews().toArray());
			}
			return legendViews;
		}

		public virtual IRectangle _layout(
			IRender render, IRectangle rectangle, IRenderContext context)
		{
			// Works on a clone, so the caller's rectangle is left unchanged.
			var restRectangle = rectangle.clone();
			if (this._leftLegendListView != null)
			{
				// Order matters: left and right are laid out at full height, and top and bottom
				// then get the narrowed width. For example, with left 0 and width 500, a left list
				// 80 wide gives left 80 and width 420.
				this._leftLegendListView._layout(render, restRectangle, context);
				restRectangle.left += this._leftLegendListView._getRectangle().width;
				restRectangle.width -=
					this._leftLegendListView._getRectangle().width;
			}
			if (this._rightLegendListView != null)
			{
				// A right list 60 wide then cuts width to 360. Left stays put, because the right
				// list takes the far edge.
				this._rightLegendListView._layout(render, restRectangle, context);
				restRectangle.width -=
					this._rightLegendListView._getRectangle().width;
			}
			if (this._topLegendListView != null)
			{
				this._topLegendListView._layout(render, restRectangle, context);
				// A top list moves the remaining area down and makes it shorter. A bottom list
				// below only makes it shorter.
				restRectangle.top += this._topLegendListView._getRectangle().height;
				restRectangle.height -= this._topLegendListView._getRectangle().height;
			}
			if (this._bottomLegendListView != null)
			{
				this._bottomLegendListView._layout(render, restRectangle, context);
				restRectangle.height -=
					this._bottomLegendListView._getRectangle().height;
			}
			// The remaining rectangle is the space left for the plot area.
			return restRectangle;
		}

		public override void _render(IRender render, IRenderContext context)
		{
			// Draws only during the render pass for this view's own z level.
			if (this._zLevel != context._currentZLevel)
			{
				return;
			}
			if (this._leftLegendListView != null)
			{
				this._leftLegendListView._render(render, context);
			}
			if (this._rightLegendListView != null)
			{
				this._rightLegendListView._render(render, context);
			}
			if (this._topLegendListView != null)
			{
				this._topLegendListView._render(render, context);
			}
			if (this._bottomLegendListView != null)
			{
				this._bottomLegendListView._render(render, context);
			}
		}

		public override HitTestResult _hitTest(
			IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
		{
			HitTestResult hitTestResult = null;

			// A different z level means this layer cannot be hit.
			if (this._zLevel != currentZLevel)
			{
				return null;
			}

			// Checks bottom, top, right, then left, and returns the first non-null result. If no
			// side reports a hit, the result is null.
			if (this._bottomLegendListView != null)
			{
				hitTestResult = this._bottomLegendListView._hitTest(
					point, currentZLevel, prediction);
				if (hitTestResult != null)
				{
					return hitTestResult;
				}
			}

			if (this._topLegendListView != null)
			{
				hitTestResult = this._topLegendListView._hitTest(
					point, currentZLevel, prediction);
				if (hitTestResult != null)
				{
					return hitTestResult;
				}
			}

			if (this._rightLegendListView != null)
			{
				hitTestResult = this._rightLegendListView._hitTest(
					point, currentZLevel, prediction);
				if (hitTestResult != null)
				{
					return hitTestResult;
				}
			}

			if (this._leftLegendListView != null)
			{
				hitTestResult = this._leftLegendListView._hitTest(
					point, currentZLevel, prediction);
				if (hitTestResult != null)
				{
					return hitTestResult;
				}
			}
			return null;
		}

		public override IQueryInterface queryInterface(string name)
		{
			// Answers only for the "ILegendLayerView" name.
			if (name == "ILegendLayerView")
			{
				return this;
			}
			return null;
		}

		/// <summary>
		/// The owner view is the plot area view passed to the base constructor.
		/// </summary>
		public IPlotAreaView _getPlotAreaView() { return this._ownerView; }

		/// <summary>
		/// Disposes each side that has a list view.
		/// </summary>
		public virtual void dispose()
		{
			if (this._leftLegendListView != null)
			{
				this._leftLegendListView.dispose();
			}
			if (this._rightLegendListView != null)
			{
				this._rightLegendListView.dispose();
			}
			if (this._topLegendListView != null)
			{
				this._topLegendListView.dispose();
			}
			if (this._bottomLegendListView != null)
			{
				this._bottomLegendListView.dispose();
			}
		}
	}
}
