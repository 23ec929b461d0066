/*
 * Draws the legend's title text inside a bordered rectangle owned by a legend view. Title style,
 * overflow and alignment are resolved from layered options: the global config, the plot area
 * definition and the legend's own option. A text view is built once from these values and cached,
 * and measuring, layout, rendering, translation and the shape model all go through it. Layout and
 * render each append the title's rectangle to the render context's legend label list.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _LegendTitleView : _BorderedRectangleView<ILegendView>, ILegendTitleView
	{
		/// <summary>
		/// CSS-style class name returned by _getClassName for this element.
		/// </summary>
		const string _titleClassName = "gcdv-title";

		/// <summary>
		/// Created lazily on the first _textView call and never reset in this class, so later
		/// changes to the title text or its options are not picked up.
		/// </summary>
		private ITextView _cachedTextView;
		/// <summary>
		/// Built once by _titleStyle and then reused by every later call.
		/// </summary>
		private IStyle _cachedStyle;

		public ElementType type {
			get {
				return ElementType.LegendTitle;
			}
		}

		public IViewModel parent {
			get {
				return this._legendView();
			}
		}

		public string title {
			get {
				return this._titleText();
			}
		}

		public List<IShape> shapes {
			get {
				return new List<IShape> { this._shape() };
			}
		}

		public ILegendView _legendView()
		{
			return this._ownerView;
		}

		/// <summary>
		/// Layers are applied from broadest to most specific: config, plot area and legend text
		/// styles first, then the three title styles, so title settings are applied last.
		/// </summary>
		private IStyle _titleStyle()
		{
			if (_cachedStyle == null)
			{
				// Starts from a style with every field null so that only option values fill it.
				_cachedStyle = _StyleUtility._buildStyle(null as double?, null, null as double?, null, null as double?, null, null as bool?);

				_OptionUtility._applyTextStyleOption(_cachedStyle, this._legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.textStyle);
				_OptionUtility._applyTextStyleOption(_cachedStyle, this._legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.textStyle);
				_OptionUtility._applyTextStyleOption(_cachedStyle, this._legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.legend.textStyle);
				_OptionUtility._applyTextStyleOption(_cachedStyle, this._legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.legend.textStyle);
				_OptionUtility._applyTextStyleOption(_cachedStyle, this._legendView()._option.textStyle);

				_OptionUtility._applyTextStyleOption(_cachedStyle, this._legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.legend.titleStyle);
				_OptionUtility._applyTextStyleOption(_cachedStyle, this._legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.legend.titleStyle);
				_OptionUtility._applyTextStyleOption(_cachedStyle, this._legendView()._option.titleStyle);
			}

			return _cachedStyle;
		}
		/// <summary>
		/// Looks up the most specific source first: legend, plot area legend and config legend
		/// title styles, then the same three text styles, then plot area and config text styles;
		/// the first non-null value wins. For example, if only the config text style sets an
		/// overflow, the seven earlier lookups are null and that value is used.
		/// </summary>
		public TextOverflow _textOverflow()
		{
			var overflow = this._legendView()._option.titleStyle.overflow;
			if (overflow == null)
			{
				overflow = this._legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.legend.titleStyle.overflow;

				if (overflow == null)
				{

					overflow = this._legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.legend.titleStyle.overflow;
					if (overflow == null)
					{
						overflow = this._legendView()._option.textStyle.overflow;

						if (overflow == null)
						{
							overflow = this._legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.legend.textStyle.overflow;

							if (overflow == null)
							{
								overflow = this._legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.legend.textStyle.overflow;

								if (overflow == null)
								{
									overflow = this._legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.textStyle.overflow;

									if (overflow == null)
									{
										overflow = this._legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.textStyle.overflow;
									}
								}
							}
						}
					}
				}
			}

			// Falls back to Clip when every source is null.
			return _NativeExtension._toNonNullEnum<TextOverflow>(overflow, TextOverflow.Clip);
		}

		/// <summary>
		/// Uses the same lookup order as _textOverflow but has no default, so null can reach the
		/// text view.
		/// </summary>
		private HAlign? _titleAlignment()
		{
			var alignment = this._legendView()._option.titleStyle.alignment;
			if (alignment == null)
			{
				alignment = this._legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.legend.titleStyle.alignment;
				if (alignment == null)
				{
					alignment = this._legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.legend.titleStyle.alignment;

					if (alignment == null)
					{
						alignment = this._legendView()._option.textStyle.alignment;

						if (alignment == null)
						{
							alignment = this._legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.legend.textStyle.alignment;

							if (alignment == null)
							{
								alignment = this._legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.legend.textStyle.alignment;

								if (alignment == null)
								{
									alignment = this._legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.textStyle.alignment;

									if (alignment == null)
									{
										alignment = this._legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.textStyle.alignment;
									}
								}
							}
						}
					}
				}
			}

			return alignment;
		}

		public ITextView _textView() {
			if (_cachedTextView == null)
			{
				// Horizontal and vertical placement are fixed at Center and Middle; the resolved
				// title alignment is passed separately.
				_cachedTextView = new _TextView(this, this._titleText(), this._textOverflow(), null, HAlign.Center, VAlign.Middle, this._titleStyle(), null, this._titleAlignment(), null);
			}

			return _cachedTextView;
		}

		protected override string _getClassName() {
			return _titleClassName;
		}

		private string _titleText()
		{
			return this._legendView().title;
		}

		protected override IPaddingOption _paddings() {
			// Every padding side is left null.
			return _PaddingUtility._buildPadding(null as double?, null, null, null);
		}

		public _LegendTitleView(ILegendView legendView) : base(legendView) {

		}

		protected override IRectangleViewMetricsResult _measureInnerContent(IRender render, ISize suggestedSize)
		{
			// With Clip, the text is measured against an unbounded size rather than the suggested
			// one.
			if (this._textOverflow() == TextOverflow.Clip)
			{
				suggestedSize = new Size(double.MaxValue, double.MaxValue);
			}

			return this._textView()._measure(render, suggestedSize);
		}

		protected override void _layoutInnerContent(IRender render, IRectangle rectangle, IRenderContext context) {
			this._textView()._layout(render, rectangle, context);

			// The same rectangle is pushed here and again in render, so a pass that runs both adds
			// it twice.
			context._legendsLabels.asArray().push(rectangle);
		}

		protected override void _renderInnerContent(IRender render, IRectangle rectangle, IRenderContext context) {
			this._textView()._render(render, context);

			context._legendsLabels.asArray().push(rectangle);
		}

		/// <summary>
		/// Shifts the text view's rectangle in place; this view's own rectangle, which hit testing
		/// uses, is not moved.
		/// </summary>
		public void _translate(double dx, double dy) {
			var rect = this._textView()._getRectangle();

			rect.left += dx;
			rect.top += dy;
		}

		public IShape _shape() {
			// The shape is derived from the text view's rectangle, not from this view's bordered
			// rectangle.
			var rect = this._textView()._getRectangle();

			return new _RectangleShape(rect.center.x, rect.center.y, rect.width, rect.height, 0);
		}

		public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction) {
			var rect = default(IRectangle);
			var result = default(HitTestResult);

			// Hits are only reported at this view's own z level.
			if (currentZLevel != this._zLevel) {
				return null;
			}

			rect = this._getRectangle();

			if (rect != null && rect.contains(point)) {
				result = new HitTestResult(point, this, this, ElementType.LegendTitle, null);
				// When the predicate rejects a hit inside the rectangle, null is returned without
				// asking the base class.
				if (prediction == null || prediction.predicate(result)) {
					return result;
				}
				return null;
			}

			return base._hitTest(point, currentZLevel, prediction);
		}

		public override IQueryInterface queryInterface(string name) {
			// Both model names resolve to this object; any other name goes to the base class.
			switch (name) {
				case "ILegendTitleModel":
				case "IShapeModel":
					return this;
			}

			return base.queryInterface(name);
		}
	}
}
