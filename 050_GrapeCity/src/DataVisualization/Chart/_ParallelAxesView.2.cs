/*
 * Renders and hit-tests a list of parallel axis views inside a scrollable region owned by a
 * parallel coordinate system view. The logical content size is the visible rectangle divided by
 * the owner's horizontal and vertical view sizes. Scrolling is possible only when either size
 * differs from 1. When the render context asks for labels, content is drawn into a "scroll-labels"
 * group whose offsets are refreshed on each redraw; otherwise base scrollable rendering is used.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _ParallelAxesView : _ScrollableView<IParallelCoordinateSystemView>
	{
		private readonly List<IParallelAxisView> _axisViews;

		private IReferenceGroupRenderEngineElement _labelsGroup;

		public _ParallelAxesView(IParallelCoordinateSystemView coordinateSystemView, List<IParallelAxisView> axisViews) : base(coordinateSystemView)
		{
			_axisViews = axisViews;
			_labelsGroup = null;
		}

		public override ISize _getLogicSize()
		{
			var rectangle = _getRectangle();
			var horizontalViewSize = _ownerView._horizontalViewSize;
			var verticalViewSize = _ownerView._verticalViewSize;

            // Example: a 400 by 300 rectangle with view sizes 0.5 and 1 gives a logic size of 800
            // by 300, twice as wide as the visible area.
            return new Size(rectangle.width / horizontalViewSize, rectangle.height / verticalViewSize);
		}

		public override bool _canScroll()
		{
			if (!base._canScroll())
			{
				return false;
			}

			var horizontalViewSize = _ownerView._horizontalViewSize;
			double verticalViewSize = _ownerView._verticalViewSize;

			// With both view sizes at 1 the content matches the viewport, so there is nothing to
			// scroll.
			return horizontalViewSize != 1 || verticalViewSize != 1;
		}

		protected override void _renderInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
		{
			var enumerator = _axisViews.GetEnumerator();

			try
			{
				while (enumerator.MoveNext())
				{
					// Axes render in list order, while hit testing walks them in reverse, so the
					// last axis is tested first.
					enumerator.Current._render(render, context);
				}
			}
			finally
			{
				enumerator.Dispose();
			}
		}


		protected override void _redraw()
		{
			base._redraw();

			// The group stays null until a label render creates one, and stays null if the
			// renderer returned no scrollable group; then only the base redraw runs.
			if (_labelsGroup != null)
			{
				// The cached group is shifted to the current scroll offsets and flushed, instead
				// of the labels being rendered again.
				_labelsGroup.offsetX = _getScrollX();
				_labelsGroup.offsetY = _getScrollY();
				_labelsGroup.flush();
			}
		}


		protected override void _renderScrollableContent(IRender render, IRenderContext context)
		{
			if (context._renderLabel)
			{
				var logicSize = _getLogicSize();
				var viewport = _getViewport();

				void CallbackGroupContentDraw(IRender groupRender)
				{
					_invokeBaseRenderContent(groupRender, context);
				}

				void CallbackGroupContentDraw1(IRender groupRender)
				{
					_invokeBaseRenderContent(groupRender, context);
				}

				// Requests a scrollable group sized to the logic size and positioned at the
				// current scroll offsets, with the callback drawing the base content into it.
				_labelsGroup = render.createGroup("scroll-labels", null, _transform, viewport, logicSize.width, logicSize.height, _getScrollX(), _getScrollY(), CallbackGroupContentDraw);

				// A null result means no scrollable group was made, so the same content is drawn
				// into a plain group without scroll offsets.
				if (_labelsGroup == null)
				{
					render.drawGroup("scroll-labels", null, _transform, CallbackGroupContentDraw1);
				}

				return;
			}

			base._renderScrollableContent(render, context);
		}

		protected override HitTestResult _hitTestContent(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
		{
			if (_axisViews.Count > 0)
			{
				// Axes are tested from last to first, and the first non-null result is returned.
				var enumerator = _axisViews
                    .concat()
                    .reverse()
                    .GetEnumerator();

                try
				{
					while (enumerator.MoveNext())
					{
						var current = enumerator.Current;

						var clone = current._hitTest(point, currentZLevel, prediction);

						if (clone != null)
						{
							var result = clone;

							return result;
						}
					}
				}
				finally
				{
					enumerator.Dispose();
				}
			}

            // Reached when the list is empty or no axis reported a hit.
            return base._hitTestContent(point, currentZLevel, prediction);
		}
	}
}
