/*
 * Draws the title of one legend item as a single text label and lets the legend treat that label
 * as a hoverable, hit-testable element. The owning legend item supplies the text, and the legend
 * view and chart definition supply the layered style, alignment and overflow options. All of these
 * are resolved once into a cached text view, and measuring, layout, rendering and hover updates
 * are all handed to that text view. During layout and rendering the label's rectangle is added to
 * the render context's legend label list. A singleton builder at the end creates overlay variants
 * of this label for a given legend item.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
	#region ILegendItemLabelView
	public class _LegendItemLabelView : _BorderedRectangleView<IView>, ILegendItemLabelView, IBorderedRectangleView, IRectangleView, IView, IQueryInterface, IHoverView, IRectangleViewMetrics, ILegendItemLabelModel, IViewModel, IModel, IShapeModel {
		public _LegendItemLabelView(IView ownerView) : base(ownerView) {
		}

		protected void _onHoverChanged() {
			this._textView()._updateHover(this._isHover());
		}

		/// <summary>
		/// The constructor's owner is expected to be an ILegendItemView: the cast yields null
		/// otherwise, and every caller dereferences the result.
		/// </summary>
		private ILegendItemView _getLegendItem() {
			return this._ownerView as ILegendItemView;
		}
		/// <summary>
		/// Holds the text view built on first use; it captures the text, overflow, paddings, styles
		/// and alignment at that moment, so _resetTextView must be called for later changes to
		/// show.
		/// </summary>
		private ITextView _textViewCache;
		protected void _resetTextView() {
			this._textViewCache = null;
		}
		protected ITextView _textView() {
			if (this._textViewCache == null) {
				this._textViewCache = new _TextView(
					this,
					this.text,
					this._textOverflow(),
					this._paddings(),
					HAlign.Left,
					VAlign.Middle,
					this._textStyle(),
					this._textHoverStyle(),
					this._textAlignment());
			}
			return this._textViewCache;
		}

		private IStyle _textStyleCache;
		/// <summary>
		/// Layers text style options from the most general to the most specific: the chart config
		/// and plot area text styles, then their legend text styles, then the legend view's own
		/// option, and finally the legend item's style.
		/// </summary>
		private IStyle _textStyle() {
			if (this._textStyleCache == null) {
				var style = _StyleUtility._buildStyle();
				_OptionUtility._applyTextStyleOption(style, this._getLegendItem()._legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.textStyle);
				_OptionUtility._applyTextStyleOption(style, this._getLegendItem()._legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.textStyle);
				_OptionUtility._applyTextStyleOption(style, this._getLegendItem()._legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.legend.textStyle);
				_OptionUtility._applyTextStyleOption(style, this._getLegendItem()._legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.legend.textStyle);
				_OptionUtility._applyTextStyleOption(style, this._getLegendItem()._legendView()._option.textStyle);
				_OptionUtility._applyTextStyleOption(style, this._getLegendItem()._textStyle());
				this._textStyleCache = style;
			}

			return this._textStyleCache;
		}

		private IStyle _textHoverStyleCache;
		/// <summary>
		/// The hover style uses only the three legend-level hoverStyle sources, with no general
		/// text style and nothing from the item.
		/// </summary>
		private IStyle _textHoverStyle() {
			if (this._textHoverStyleCache == null) {
				var style = _StyleUtility._buildStyle();
				_OptionUtility._applyTextStyleOption(style, this._getLegendItem()._legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.legend.hoverStyle);
				_OptionUtility._applyTextStyleOption(style, this._getLegendItem()._legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.legend.hoverStyle);
				_OptionUtility._applyTextStyleOption(style, this._getLegendItem()._legendView()._option.hoverStyle);
				this._textHoverStyleCache = style;
			}

			return this._textHoverStyleCache;
		}

		/// <summary>
		/// Returns the first non-null alignment, searching the legend view option, then the plot
		/// area legend, the config legend, the plot area text style and the config text style. The
		/// result stays null if none is set, e.g. when only the config text style is Left, Left is
		/// returned.
		/// </summary>
		private HAlign? _textAlignment() {
			var textAlignment = this._getLegendItem()._legendView()._option.textStyle.alignment;
			if (textAlignment == null) {
				textAlignment = this._getLegendItem()._legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.legend.textStyle.alignment;
				if (textAlignment == null) {
					textAlignment = this._getLegendItem()._legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.legend.textStyle.alignment;
					if (textAlignment == null) {
						textAlignment = this._getLegendItem()._legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.textStyle.alignment;
						if (textAlignment == null) {
							textAlignment = this._getLegendItem()._legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.textStyle.alignment;
						}
					}
				}
			}
			return textAlignment;
		}

		/// <summary>
		/// Builds the hit shape from the text view's rectangle, passing its center and size.
		/// </summary>
		private IShape _shape() {
			var rect = this._textView()._getRectangle();
			return new _RectangleShape(rect.center.x, rect.center.y, rect.width, rect.height);
		}

		// start _BorderedRectangleView
		protected override IPaddingOption _paddings() {
			return _PaddingUtility._buildPadding();
		}
		protected override IRectangleViewMetricsResult _measureInnerContent(IRender render, ISize suggestedSize) {
			var textView = this._textView();
			// The external style is reassigned on every measure, so a change in the item's
			// filtered state is picked up; it is set to null when the item is not filtered.
			textView._externalStyle = this._getFilteredOutLabelStyle(this._getLegendItem());

			return textView._measure(render, suggestedSize);
		}

		private IStyle _getFilteredOutLabelStyle(ILegendItemView data) {
			if (data._data._filtered) {
				return data._getFilteredOutLabelStyle();
			}

			return null;
		}

		protected override void _layoutInnerContent(IRender render, IRectangle rectangle, IRenderContext context) {
			var view = this._textView();
			view._layout(render, rectangle, context);

			// The rectangle is pushed here and again in _renderInnerContent, so a layout followed
			// by a render adds it twice.
			ArrayExtension.push(ArrayExtension.asArray<IRectangle>(context._legendsLabels), new IRectangle[] { rectangle });
		}
		protected override void _renderInnerContent(IRender render, IRectangle rectangle, IRenderContext context) {
			this._textView()._render(render, context);
			ArrayExtension.push(ArrayExtension.asArray<IRectangle>(context._legendsLabels), new IRectangle[] { rectangle });
		}

		/// <summary>
		/// A z-level mismatch returns null at once. A point inside the text rectangle returns this
		/// label only if the prediction is absent or accepts it, without falling back to the base.
		/// Any other point is handed to the base hit test.
		/// </summary>
		public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction) {
			if (this._zLevel != currentZLevel) {
				return null;
			}

			HitTestResult result = null;
			var rect = this._textView()._getRectangle();
			if (rect != null && rect.contains(point)) {
				result = new HitTestResult(point, this, this, ElementType.LegendItemLabel);
				if (prediction == null || prediction.predicate(result)) {
					return result;
				}
				return null;
			} else {
				return base._hitTest(point, currentZLevel, prediction);
			}
		}
		public ElementType ElementKind {
			get {
				return ElementType.LegendItemLabel;
			}
		}
		// end _BorderedRectangleView

		// start ILegendItemLabelModel
		public IViewModel parent {
			get {
				return this._getLegendItem();
			}
		}
		public string text {
			get {
				return this._getLegendItem().title;
			}
		}
		public List<IShape> shapes {
			get {
				return new List<IShape>() { this._shape() };
			}
		}
		/// <summary>
		/// Uses the same fallback order as _textAlignment, but ends with Clip when every source is
		/// null.
		/// </summary>
		public TextOverflow _textOverflow() {
			var textOverflow = this._getLegendItem()._legendView()._option.textStyle.overflow;
			if (textOverflow == null) {
				textOverflow = this._getLegendItem()._legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.legend.textStyle.overflow;
				if (textOverflow == null) {
					textOverflow = this._getLegendItem()._legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.legend.textStyle.overflow;
					if (textOverflow == null) {
						textOverflow = this._getLegendItem()._legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.textStyle.overflow;
						if (textOverflow == null) {
							textOverflow = this._getLegendItem()._legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.textStyle.overflow;
						}
					}
				}
			}
			return _NativeExtension._toNonNullEnum(textOverflow, TextOverflow.Clip);
		}

		private bool _isHoverCache = false;
		public bool _isHover() {
			return this._isHoverCache;
		}

		/// <summary>
		/// The hover change is forwarded to the text view only when the value actually changes, so
		/// repeated calls with the same state do nothing.
		/// </summary>
		public void _updateHover(bool value) {
			if (this._isHoverCache != value) {
				this._isHoverCache = value;
				this._onHoverChanged();
			}
		}
		// end ILegendItemLabelModel
		public override IQueryInterface queryInterface(string name) {
			switch (name) {
				case "ILegendItemLabelModel": return this;
				case "IShapeModel": return this;
				default: return base.queryInterface(name);
			}
		}
	}
	#endregion

	#region _OverlayLegendItemLabelViewBuilder
	public class _OverlayLegendItemLabelViewBuilder : ILegendItemLabelViewBuilder {
		private static ILegendItemLabelViewBuilder _instance;
		/// <summary>
		/// Synchronized makes the lazy creation of the one shared builder a locked operation across
		/// threads.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static ILegendItemLabelViewBuilder _legendItemLabelViewBuilder() {
			if (_OverlayLegendItemLabelViewBuilder._instance == null) {
				_OverlayLegendItemLabelViewBuilder._instance = new _OverlayLegendItemLabelViewBuilder();
			}

			return _OverlayLegendItemLabelViewBuilder._instance;
		}
		/// <summary>
		/// Returns a new overlay label view for the given legend item on each call.
		/// </summary>
		public ILegendItemLabelView _buildLegendItemLabelView(ILegendItemView ownerView) {
			return new _OverlayLegendItemLabelView(ownerView);
		}
	}
	#endregion
}
