/*
 * Draws a legend item's label as a text view that shows the owning legend item's title, created
 * lazily and cached together with its normal and hover styles. Both styles and the alignment and
 * overflow settings are resolved from layered options: the general config, the plot area, their
 * legend sections, the legend view and the legend item. Measuring, layout and rendering are
 * delegated to the text view, and layout and render also record the label rectangle in the render
 * context's legend-label list. Hit testing and the exposed shape both use the text view's
 * rectangle, and hover changes are forwarded to the text view.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Infrastructure;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.VisualElement;

namespace GrapeCity.DataVisualization.Chart
{
	public class _LegendItemLabelView : _BorderedRectangleView<IView>, ILegendItemLabelView, IHoverView, ILegendItemLabelModel, IShapeModel
	{
		#region private fields

		/// <summary>
		/// Built on the first _textView call and dropped by _resetTextView; the text, styles,
		/// overflow and alignment are captured when it is built.
		/// </summary>
		private ITextView __textView;
		/// <summary>
		/// Cached merged styles; nothing in this class clears them, so option changes after the
		/// first build do not reach them.
		/// </summary>
		private IStyle __normalStyle;
		private IStyle __hoverStyle;
		private bool _hover;

		#endregion
		public _LegendItemLabelView(IView ownerView) : base(ownerView)
		{

		}

		protected void _onHoverChanged()
		{
			// Lets the text view switch between its normal and hover styles.
			this._textView()._updateHover(this._isHover());
		}

		private ILegendItemView _getOwnerView()
		{
			return this._ownerView as ILegendItemView;
		}

		protected void _resetTextView()
		{
			this.__textView = null;
		}

		protected ITextView _textView()
		{
			if (this.__textView == null)
			{
				this.__textView = new _TextView(this, this.text, this._textOverflow(), this._paddings(), GrapeCity.DataVisualization.Options.HAlign.Left, GrapeCity.DataVisualization.Options.VAlign.Middle, this._textStyle(), this._hoverStyle(), this._alignment(), null);
			}
			return this.__textView;
		}

		private IStyle _textStyle()
		{
			if (this.__normalStyle == null)
			{
				var legendItemView = this._getOwnerView();
				var legendView = legendItemView._legendView();
				var definition = legendView._getPlotAreaView()._getDefinition();

				// Layers are applied from the general config down to the legend item's own text
				// style.
				var style = _StyleUtility._buildStyle();
				_OptionUtility._applyTextStyleOption(style, definition._dvConfigOption.textStyle);
				_OptionUtility._applyTextStyleOption(style, definition._plotAreaOption.textStyle);
				_OptionUtility._applyTextStyleOption(style, definition._dvConfigOption.legend.textStyle);
				_OptionUtility._applyTextStyleOption(style, definition._plotAreaOption.legend.textStyle);
				_OptionUtility._applyTextStyleOption(style, legendView._option.textStyle);
				_OptionUtility._applyTextStyleOption(style, legendItemView._textStyle());
				this.__normalStyle = style;
			}
			return this.__normalStyle;
		}

		private IStyle _hoverStyle()
		{
			if (this.__hoverStyle == null)
			{
				var legendView = this._getOwnerView()._legendView();
				var definition = legendView._getPlotAreaView()._getDefinition();

				// Unlike the normal style, this has no legend-item layer; only three legend-level
				// hover options are merged.
				this.__hoverStyle = _StyleUtility._buildStyle();
				_OptionUtility._applyTextStyleOption(this.__hoverStyle, definition._dvConfigOption.legend.hoverStyle);
				_OptionUtility._applyTextStyleOption(this.__hoverStyle, definition._plotAreaOption.legend.hoverStyle);
				_OptionUtility._applyTextStyleOption(this.__hoverStyle, legendView._option.hoverStyle);
			}
			return this.__hoverStyle;
		}

		private Nullable<HAlign> _alignment()
		{
			var legendView = this._getOwnerView()._legendView();
			var definition = legendView._getPlotAreaView()._getDefinition();
			// The first non-null value wins, checked from most to least specific, e.g. a null
			// legend-view alignment with Center on the plot area's legend yields Center.
			return legendView._option.textStyle.alignment
				?? definition._plotAreaOption.legend.textStyle.alignment
				?? definition._dvConfigOption.legend.textStyle.alignment
				?? definition._plotAreaOption.textStyle.alignment
				?? definition._dvConfigOption.textStyle.alignment;
		}

		public TextOverflow _textOverflow()
		{
			var legendView = this._getOwnerView()._legendView();
			var definition = legendView._getPlotAreaView()._getDefinition();
			var overflow = legendView._option.textStyle.overflow
				?? definition._plotAreaOption.legend.textStyle.overflow
				?? definition._dvConfigOption.legend.textStyle.overflow
				?? definition._plotAreaOption.textStyle.overflow
				?? definition._dvConfigOption.textStyle.overflow;
			// Falls back to Clip when every layer leaves overflow unset.
			return _NativeExtension._toNonNullEnum<TextOverflow>(overflow, TextOverflow.Clip);
		}

		private IShape _getHitTestShape()
		{
			var textRectangle = this._textView()._getRectangle();
			// The shape is centered on the text rectangle and has its width and height.
			return new _RectangleShape(textRectangle.center.x, textRectangle.center.y, textRectangle.width, textRectangle.height, 0);
		}

		protected override IPaddingOption _paddings()
		{
			return _PaddingUtility._buildPadding();
		}

		protected override IRectangleViewMetricsResult _measureInnerContent(IRender render, ISize suggestedSize)
		{
			var textView = this._textView();
			// Reset on every measure: filtered-out items get the filtered-out label style, while
			// others get null, which replaces any style set earlier.
			textView._externalStyle = this._buildExternalStyle(this._getOwnerView());
			return textView._measure(render, suggestedSize);
		}

		private IStyle _buildExternalStyle(ILegendItemView legendItemView)
		{
			if (legendItemView._data._filtered)
			{
				return legendItemView._getFilteredOutLabelStyle();
			}
			return null;
		}

		protected override void _layoutInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
		{
			this._textView()._layout(render, rectangle, context);
			// The whole inner rectangle is recorded, not just the text rectangle; render records
			// it as well.
			context._legendsLabels.asArray().push(rectangle);
		}

		protected override void _renderInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
		{
			this._textView()._render(render, context);
			context._legendsLabels.asArray().push(rectangle);
		}

		public override HitTestResult _hitTest(IPoint point, Int32 currentZLevel, IPrediction<HitTestResult> prediction)
		{
			// Only answers at its own z-level; other levels return no hit.
			if (this._zLevel != currentZLevel)
			{
				return null;
			}
			HitTestResult result = null;
			var rectangle = this._textView()._getRectangle();
			if (rectangle != null && rectangle.contains(point))
			{
				result = new HitTestResult(point, this, this, GrapeCity.DataVisualization.Options.ElementType.LegendItemLabel);
				// A hit inside the text that the prediction rejects returns null and does not fall
				// back to the base hit test.
				if (prediction == null || prediction.predicate(result))
				{
					return result;
				}
				return null;
			}
			return base._hitTest(point, currentZLevel, prediction);
		}

		public GrapeCity.DataVisualization.Options.ElementType type
		{
			get
			{
				return GrapeCity.DataVisualization.Options.ElementType.LegendItemLabel;
			}
		}

		public IViewModel parent
		{
			get
			{
				return this._getOwnerView();
			}
		}

		public string text
		{
			get
			{
				return this._getOwnerView().title;
			}
		}

		public List<IShape> shapes
		{
			get
			{
				// A new list with a freshly built shape is returned on each access.
				return new List<IShape>() { this._getHitTestShape() };
			}
		}

		public bool _isHover()
		{
			return this._hover;
		}

		public void _updateHover(bool value)
		{
			// Setting the same value again does not re-notify the text view.
			if (this._hover != value)
			{
				this._hover = value;
				this._onHoverChanged();
			}
		}

		public override IQueryInterface queryInterface(string name)
		{
			// Answers for the two model interfaces itself and leaves all other names to the base
			// view.
			if (name == "IShapeModel" || name == "ILegendItemLabelModel")
			{
				return this;
			}
			return base.queryInterface(name);
		}
	}
}
