/*
 * Lays out, measures and draws a rectangular view with a border stroke and optional paddings
 * around content that subclasses supply through the inner-content hooks. Each pass applies the
 * border style between beginTransform and restoreTransform, reads the render's stroke width,
 * removes the stroke and the paddings from the rectangle, then hands the rest to the matching
 * inner hook. _layout stores the rectangle before _layoutContent, which works from the stored
 * rectangle and not from its own argument.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public abstract class _BorderedRectangleView<TOwnerView> : _RectangleView<TOwnerView>, IBorderedRectangleView where TOwnerView : IView
	{
		public _BorderedRectangleView(TOwnerView ownerView) : base(ownerView)
		{
		}

		protected virtual IPaddingOption _paddings()
		{
			return null;
		}

		protected virtual void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
		{
			render.beginTransform();
			_applyBorderStyle(render);
			var innerRect = _calculateInnerRectangle(render, _getRectangle());
			// The transform is restored before the inner layout runs, so the border style doesn't
			// carry over to the content.
			render.restoreTransform();

			_layoutInnerContent(render, innerRect, context);
		}

		/// <summary>
		/// In this function,"suggestedSize" is a layout available size and returns the space that is actually taken after layout.
		/// For example: "suggestedSize" is "Infinity",then function compute the natural size and return. But some elements other than this method will determine the place, visible.
		/// </summary>
		public virtual IRectangleViewMetricsResult _measure(IRender render, ISize suggestedSize)
		{
			// A null size means unlimited space.
			if (suggestedSize == null)
			{
				suggestedSize = new Size(double.MaxValue, double.MaxValue);
			}

			suggestedSize = suggestedSize.clone();
			var size = new Size(0, 0);

			render.beginTransform();
			_applyBorderStyle(render);
			var strokeWidth = render.strokeWidth ?? 0;

			// Example: stroke 2, padding 5 on each side and content measuring 100x40 give
			// 2*2+10+100 = 114 wide and 4+10+40 = 54 high. The content is offered the suggested
			// size minus 14 in each direction.
			if (strokeWidth > 0)
			{
				double sw = strokeWidth;
				size.width += sw * 2;
				size.height += sw * 2;

				suggestedSize.width -= sw * 2;
				suggestedSize.height -= sw * 2;
			}

			var padding = _paddings();
			if (padding != null)
			{
				size.width += padding.left.value + padding.right.value;
				size.height += padding.top.value + padding.bottom.value;

				suggestedSize.width -= (padding.left.value + padding.right.value);
				suggestedSize.height -= (padding.top.value + padding.bottom.value);
			}

			render.restoreTransform();

			var contentMetrics = _measureInnerContent(render, suggestedSize);
			size.width += contentMetrics.Size.width;
			size.height += contentMetrics.Size.height;

			return new _RectangleViewMetricsResult(size);
		}

		protected override void _drawView(IRender render, IRenderContext context)
		{
			render.beginTransform();
			_applyBorderStyle(render);
			_applyBackgroundStyle(render);

			IRectangle rect = _getRectangle().clone();

			var strokeWidth = render.strokeWidth ?? 0;

			// With the default transparent fill and no stroke, nothing is drawn, and only the
			// paddings are taken off the rectangle.
			if (!_ColorUtility._isTransparent(render.fill) || strokeWidth > 0)
			{
				//draw background and border
				double sw = strokeWidth;
				// The stroke is centred on its path, so the path is inset by half the width to
				// keep the outer edge on the rectangle.
				render.drawRect(rect.left + sw / 2, rect.top + sw / 2, rect.width - sw, rect.height - sw, null, null);
				rect.inflate(-sw, -sw);
			}

			render.restoreTransform();
			_renderInnerContent(render, _calculateExcludedPaddingsRectangle(rect, _paddings()), context);
		}

		protected virtual void _layoutInnerContent(IRender render, IRectangle excludedPaddingsRectangle, IRenderContext context)
		{
		}

		protected virtual void _renderInnerContent(IRender render, IRectangle excludedPaddingsRectangle, IRenderContext context)
		{
		}

		protected virtual IRectangleViewMetricsResult _measureInnerContent(IRender render, ISize suggestedSize)
		{
			return new _RectangleViewMetricsResult(new Size(0, 0));
		}

		/// <summary>
		/// Subclasses override this to change the stroke, and that stroke feeds every size and
		/// inset computed here.
		/// </summary>
		protected virtual void _applyBorderStyle(IRender render)
		{
			_StyleUtility._applyStyle(render, _ViewUtility._defaultBorderStyle());
		}

		protected virtual void _applyBackgroundStyle(IRender render)
		{
			_StyleUtility._applyFill(render, _CssColor.NoneColor());
		}

		protected IRectangle _calculateInnerRectangle(IRender render, IRectangle rectangle)
		{
			var innerRect = rectangle.clone();
			// The stroke width is read from the render, so the border style has to be applied
			// before this is called, as _layoutContent does.
			var strokeWidth = render.strokeWidth ?? 0;

			if (strokeWidth > 0)
			{
				double sw = strokeWidth;
				innerRect.inflate(-sw, -sw);
			}

			return _calculateExcludedPaddingsRectangle(innerRect, _paddings());
		}

		protected IRectangle _calculateExcludedPaddingsRectangle(IRectangle rectange, IPaddingOption paddings)
		{
			// With null paddings the given rectangle itself is returned.
			if (paddings != null)
				return new Rect(rectange.left + paddings.left.value, rectange.top + paddings.top.value,
					rectange.width - paddings.left.value - paddings.right.value, rectange.height - paddings.top.value - paddings.bottom.value);

			return rectange;
		}

		public virtual void _layout(IRender render, IRectangle rectangle, IRenderContext context)
		{
			_updateRectangle(rectangle);
			_layoutContent(render, rectangle, context);
		}
	}
}
