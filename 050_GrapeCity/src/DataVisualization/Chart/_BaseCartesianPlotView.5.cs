/*
 * Builds the clip region and outline rectangle for a Cartesian plot. With straight axes the
 * outline is the union of each group's axis-bounded rectangle; otherwise it is a donut segment
 * taken from the radial horizontal axis. _needsPointClipping gates both public results on axis
 * limits and point state. _getClipping wraps the outline as a region, while _getOutlineRectangle
 * returns its bounds.
 */
using GrapeCity.DataVisualization.Chart.Primitives;
using GrapeCity.DataVisualization.Drawing;
using GrapeCity.DataVisualization.Drawing.RenderInterface;

namespace GrapeCity.DataVisualization.Chart {
	public abstract partial class _BaseCartesianPlotView<TOwnerView, TGroupView, TSeriesView, TPointView>
		: _BasePlotView<TOwnerView, ICartesianPlotDefinition, ICartesianPlotDataModel, TPointView>, ICartesianPlotView
		where TOwnerView : IPlotListLayoutView
		where TGroupView : ICartesianGroupView
		where TSeriesView : ICartesianSeriesView
		where TPointView : ICartesianPointView {

		public IRegion _getClippingRegion() {
			return this._getClipping();
		}
		public IRectangle _getOutlineRectangle() {
			// A null result here happens whatever the clipping mode, unlike _getClipping, which
			// still clips when the mode is Clip.
			if (!this._needsPointClipping())
				return null;
			if (this._getAxisMode() == _CartesianAxisMode.Straight)
				return this._getCartesianOutlineRectangle();
			var pathResult = this._getRadialOutlinePath();
			if (pathResult != null) {
				// The radial outline has no rectangle of its own, so the donut path's bounding box
				// stands in for it.
				return _PathBoundRectangleBuilder._defaultPathBoundRectangleBuilder._buildPathBoundRectangle(pathResult);
			}
			else {
				return null;
			}
		}
		protected IRectangle _getCartesianOutlineRectangle() {
			// Stays null when there are no group views, so callers must handle a null outline.
			IRectangle centralSelectionRect = null;

			foreach (var g in this._groupViews) {
				var horizontalAxis = g._horizontalAxisView();
				var verticalAxis = g._verticalAxisView();
				// Each group's area combines the horizontal axis's left and width with the
				// vertical axis's top and height. For example, left 10, width 100, top 20 and
				// height 50 give (10, 20, 100, 50).
				var groupSelectionRect = new Rect(horizontalAxis._rectangle().left, verticalAxis._rectangle().top, horizontalAxis._rectangle().width, verticalAxis._rectangle().height);

				if (centralSelectionRect != null) {
					centralSelectionRect = _RectangleUtility._unionOfRectangles(groupSelectionRect, centralSelectionRect);
				}
				else {
					centralSelectionRect = groupSelectionRect;
				}
			}
			// With any mode other than Clip, the outline grows to cover visible points that reach
			// past the axes.
			return this._getClippingMode() != GrapeCity.DataVisualization.Options.ClippingMode.Clip ? this._getModifiedOutlineRectangle(centralSelectionRect) : centralSelectionRect;
		}
		protected IPath _getRadialOutlinePath() {
			var radialAxisView = this._horizontalAxisView() as IRadialAxisView;
			if (radialAxisView != null) {

				// _innerRadius is scaled by _radius here; radius 200 with 0.25 gives an inner
				// radius of 50.
				var innerRadius = radialAxisView._innerRadius * radialAxisView._radius;
				var outerRadius = radialAxisView._radius;
				var startAngle = radialAxisView._startAngle();
				var sweep = radialAxisView._sweep;

				var cx = radialAxisView._cx;
				var cy = radialAxisView._cy;

				var path = _PathBuilder._defaultPathBuilder._buildDonutSegment(cx, cy, outerRadius, innerRadius, startAngle, sweep);
				return path;
			}
			return null;
		}
		protected virtual IRectangle _getModifiedOutlineRectangle(IRectangle outlineRect) {
			// This is the plot's own rectangle, used only to drop points lying wholly outside the
			// plot.
			var centralSelectionRect = this._rectangle();

			foreach (var g in this._groupViews)
				foreach (var s in g._getCartesianSeriesViews())
					foreach (var p in s._getCartesianPointViews())
						if (p._isVisible()) {
							var modifideRect = p._getOutlineRectangle();
							// Points flagged out of axes range are never added, so they stay
							// clipped.
							if (!p.valueIsOutOfAxesRange && modifideRect.intersectsWith(centralSelectionRect))
								outlineRect = _RectangleUtility._unionOfRectangles(outlineRect, modifideRect);
						}
			return outlineRect;
		}
		private bool _needsPointClipping() {
			var horizontalAxisView = this._horizontalAxisView();
			var verticalAxisView = this._verticalAxisView();
			var result = false;

			// Setting an explicit min or max on either axis is one way to make clipping relevant.
			if (horizontalAxisView != null && (horizontalAxisView._getDefinition()._option.max != null || horizontalAxisView._getDefinition()._option.min != null))
				result = true;
			if (verticalAxisView != null && (verticalAxisView._getDefinition()._option.max != null || verticalAxisView._getDefinition()._option.min != null))
				result = true;

			var anyPointOutOfRange = false;
			foreach (var g in this._groupViews)
				foreach (var s in g._getCartesianSeriesViews())
					foreach (var p in s._getCartesianPointViews()) {
						if (p._dataScaleFilteredType == _DataScaleFilteredType.FilterIn)
							result = true;
						if (p.valueIsOutOfAxesRange)
							anyPointOutOfRange = true;
						// Clipping needs both a trigger (axis limit or FilterIn point) and at
						// least one out-of-range point. Once both are true, the scan stops early.
						if (result & anyPointOutOfRange)
							return true;
					}
			return anyPointOutOfRange & result;
		}
		protected override IRegion _getClipping() {
			// Clip mode always clips; other modes clip only when points require it.
			if (this._getClippingMode() != GrapeCity.DataVisualization.Options.ClippingMode.Clip && !this._needsPointClipping())
				return null;

			switch (this._getAxisMode()) {
			case _CartesianAxisMode.Straight: {
				var result = this._getCartesianOutlineRectangle();
				if (result != null) {
					return RegionBuilder.defaultRegionBuilder.buildRectangleRegion(result.left, result.top, result.width, result.height);
				}
				return null;
			}
			default: {
				var path = this._getRadialOutlinePath();
				// If the horizontal axis is not radial, the path passed here is null.
				return RegionBuilder.defaultRegionBuilder.buildPathRegion(path);
			}
			}
		}
		protected override void _drawView(IRender render, IRenderContext context) {
			// Drawing is delegated entirely to the displayable pipeline.
			this._displayablePipeLine._flush(render, context);
		}
	}
}
