/*
 * Lays out a vertical parallel chart: the axes stand side by side across the plot, with their
 * titles above or below them. _layoutCoordinateSystemView collects the axis views, reads the title
 * position and gap, and asks _calculatePlotRectangle for the shared plot rectangle.
 * _calculatePlotRectangle measures the axes to reserve room for titles and labels, then applies
 * plot margins or a minimum size. Each axis is then placed at an equal step from the plot's left
 * edge. The title gap is kept in a field between calls, so it must be set before the rectangle is
 * computed.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _DefaultVerticalXyParallelCoordinateSystemViewLayoutPolicy : _BaseXyParallelCoordinateSystemViewLayoutPolicy
	{
		private double _configuredTitleGap = _XyParallelCoordinateSystemViewLayoutConstants._titleGap;

		/// <summary>
		/// The first axis sits on the left edge and the last on the right, so there are Count - 1
		/// gaps; for example, width 600 with 4 axes gives a step of 200. Callers ensure Count is at
		/// least 2.
		/// </summary>
		private double _calculateAxisSpace(IRectangle rect, System.Collections.Generic.List<ILineParallelAxisView> axisViews)
		{
			return rect.width / (axisViews.Count - 1);
		}

		private IRectangle _calculatePlotRectangle(IRectangle rect, IRender render, System.Collections.Generic.List<ILineParallelAxisView> axisViews, GrapeCity.DataVisualization.Options.TitlePosition titlePosition, IRectangle plotsMarginRectangle, ISize minSize)
		{
			double titleGap = this._configuredTitleGap;
			int count = axisViews.Count;
			// The outer axes are first measured at an even share of the width (rect.width /
			// count), since the real step is not known yet.
			IAxisViewMetricsResult firstMetrics = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(axisViews, 0)._measure(render, new Size(rect.width / count, rect.height));
			IAxisViewMetricsResult lastMetrics = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(axisViews, count - 1)._measure(render, new Size(rect.width / count, rect.height));
			IRectangle plotRectangle = rect.clone();
			double leftOffset = firstMetrics._titleSize.width / 2;
			double rightOffset = GrapeCity.DataVisualization.TypeScript.Math.b(lastMetrics._titleSize.width / 2, lastMetrics._lablesSize.height + lastMetrics._linesSize.height);
			// The left edge moves in by half the first title width, because that title is centred
			// on the leftmost axis.
			plotRectangle.left += leftOffset;
			plotRectangle.width -= leftOffset;
			plotRectangle.width -= rightOffset;
			double expectWidth = this._calculateAxisSpace(plotRectangle, axisViews);
			double titleHeight = GrapeCity.DataVisualization.TypeScript.Math.b(firstMetrics._titleSize.height, lastMetrics._titleSize.height);
			double labelHeight = GrapeCity.DataVisualization.TypeScript.Math.b(firstMetrics._labelSize.height, lastMetrics._labelSize.height);
			// Only the middle axes are measured here, at the expected step; the first and last
			// were measured above.
			for (int i = 1; i < count - 1; i++)
			{
				ISize size = new Size(expectWidth, plotRectangle.height);
				IAxisViewMetricsResult metrics = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(axisViews, i)._measure(render, size);
				titleHeight = GrapeCity.DataVisualization.TypeScript.Math.b(titleHeight, metrics._titleSize.height);
				labelHeight = GrapeCity.DataVisualization.TypeScript.Math.b(labelHeight, metrics._labelSize.height);
			}
			// With titles at the start, the top reserves the title height plus the gap and the
			// bottom reserves half a label height. For example, a title height of 20 and a gap of
			// 15 move the top down 35.
			if (titlePosition == GrapeCity.DataVisualization.Options.TitlePosition.Start)
			{
				double topOffset = titleHeight + titleGap;
				double bottomOffset = labelHeight / 2;
				plotRectangle.top += topOffset;
				plotRectangle.height -= topOffset;
				plotRectangle.height -= bottomOffset;
			}
			else
			{
				double topOffset = labelHeight / 2;
				double bottomOffset = titleHeight + titleGap;
				plotRectangle.top += topOffset;
				plotRectangle.height -= topOffset;
				plotRectangle.height -= bottomOffset;
			}
			// A plots margin rectangle takes precedence, and the minimum size is applied only when
			// there is none.
			if (plotsMarginRectangle != null)
			{
				_applyPlotsMarginRectangle(plotRectangle, plotsMarginRectangle);
			}
			else if (minSize != null)
			{
				this._applyMinSize(plotRectangle, minSize, rect);
			}
			// Margins or a minimum size can change the width, so every axis is measured again at
			// the new step.
			double actualWidth = this._calculateAxisSpace(plotRectangle, axisViews);
			if (actualWidth != expectWidth)
			{
				foreach (ILineParallelAxisView axisView in axisViews)
				{
					ISize size = new Size(actualWidth, plotRectangle.height);
					axisView._measure(render, size);
				}
			}
			return plotRectangle;
		}

		/// <summary>
		/// Grows the plot rectangle in place up to the minimum size. A width shortfall is added to
		/// the width and shifts the left edge, limited through bounds.left.
		/// </summary>
		private void _applyMinSize(IRectangle vr, ISize size, IRectangle bounds)
		{
			double minWidth = size.width;
			if (vr.width < minWidth)
			{
				double testWidth = minWidth - vr.width;
				vr.left = GrapeCity.DataVisualization.TypeScript.Math.b(bounds.left, vr.left - testWidth);
				vr.width += testWidth;
			}
			double minHeight = size.height;
			if (vr.height < minHeight)
			{
				double testHeight = minHeight - vr.height;
				double bottomBorderOffset = bounds.bottom - vr.bottom;
				// When the room below covers the height shortfall, the rectangle only grows
				// downward. Otherwise the top moves up by the part that does not fit: a shortfall
				// of 30 with 10 of room below raises the top by 20.
				if (bottomBorderOffset >= testHeight)
				{
					vr.height += testHeight;
					return;
				}
				vr.top -= testHeight - bottomBorderOffset;
				vr.height += testHeight;
			}
		}

		protected override ICoordinateSystemLayoutResult _layoutCoordinateSystemView(IXyParallelCoordinateSystemView coordinateSystemView, IRender render, IRenderContext context, IRectangle innerRectangle)
		{
			System.Collections.Generic.List<ILineParallelAxisView> axisViews = new System.Collections.Generic.List<ILineParallelAxisView>();
			((IParallelCoordinateSystemView)coordinateSystemView)._traverseAxisView<ITraverseContext>((view, traverseContext) => GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(axisViews, (ILineParallelAxisView)view), null);
			// With no axes or a single one, the step could not be computed, so the result is
			// returned empty.
			if (axisViews.Count <= 1)
			{
				return new _CoordinateSystemLayoutResult(null, null);
			}
			// Overlap checking is on only while the axes lay out and is switched off at the end.
			context._checkOverlap = true;
			IParallelCoordinateSystemDefinition definition = (IParallelCoordinateSystemDefinition)coordinateSystemView._getDefinition();
			GrapeCity.DataVisualization.Options.IParallelAxisOption option = definition._getParallelAxisOption();
			GrapeCity.DataVisualization.Options.TitlePosition titlePosition = option != null ? option.titlePosition : GrapeCity.DataVisualization.Options.TitlePosition.Start;
			double titleGap = option != null && option.titleGap.HasValue ? option.titleGap.Value : _XyParallelCoordinateSystemViewLayoutConstants._titleGap;
			// This must be stored before _calculatePlotRectangle runs, which reads the gap from
			// the field.
			this._configuredTitleGap = titleGap;
			ISize size = _calculateMinSizeValue(innerRectangle, definition._plotAreaOption.innerMinSize);
			IRectangle plotsMarginRectangle = context._plotsMarginRectangle;
			IRectangle rectangle = this._calculatePlotRectangle(innerRectangle, render, axisViews, titlePosition, plotsMarginRectangle, size);
			double leftPoint = rectangle.left;
			double valWidth = this._calculateAxisSpace(rectangle, axisViews);
			int count = axisViews.Count;
			for (int i = 0; i < count; i++)
			{
				double titleWidth = valWidth;
				// Axis i starts at left + i * step. Its title rectangle is one step wide and
				// centred on the axis's left edge.
				IRectangle axisRectangle = new Rect(leftPoint + i * valWidth, rectangle.top, valWidth, rectangle.height);
				IRectangle titleRectangle;
				if (titlePosition == GrapeCity.DataVisualization.Options.TitlePosition.Start)
				{
					// The title fills the space from the inner rectangle's top down to the gap
					// above the axis.
					double titleHeight = axisRectangle.top - titleGap - innerRectangle.top;
					titleRectangle = new Rect(axisRectangle.left - titleWidth / 2, innerRectangle.top, titleWidth, titleHeight);
				}
				else
				{
					double titleHeight = innerRectangle.bottom - (axisRectangle.bottom + titleGap);
					titleRectangle = new Rect(axisRectangle.left - titleWidth / 2, axisRectangle.bottom + titleGap, titleWidth, titleHeight);
				}
				ILineParallelAxisView axisView = GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(axisViews, i);
				// The range runs from bottom to top, so the first end of the scale maps to the
				// bottom of the axis.
				axisView._scaleModel._setRange(new System.Collections.Generic.List<double>() { axisRectangle.bottom, axisRectangle.top });
				// The shared plot rectangle is exposed in the context only while this axis lays
				// out, and is cleared afterwards.
				context._lineCartesianCoordinateSystemContent = rectangle;
				// Width and height are passed swapped, so the axis view receives its vertical
				// length as the width.
				IRectangle rect = new Rect(axisRectangle.left, axisRectangle.top, axisRectangle.height, axisRectangle.width);
				axisView._layout(render, rect, context);
				context._lineCartesianCoordinateSystemContent = null;
				IAxisTitleView axisViewTitleView = axisView._titleView();
				if (axisViewTitleView != null)
				{
					axisViewTitleView._layout(render, titleRectangle, context);
				}
			}
			context._checkOverlap = false;
			return new _CoordinateSystemLayoutResult(rectangle, rectangle);
		}

		protected override IXyParallelCoordinateSystemView _convertCoordinateSystemView(ICoordinateSystemView view)
		{
			// Only views whose definition type is "VerticalParallelXy" are handled by this policy;
			// any other view gives null.
			if (view is IParallelCoordinateSystemView && view._getDefinition()._type == "VerticalParallelXy")
			{
				return view as IXyParallelCoordinateSystemView;
			}
			return null;
		}
	}
}
