/*
 * Draws a rectangular annotation box holding a text string, with an optional symbol to the left of
 * the text. Layout measures the text, either at a fixed width or capped by maxWidth, and sizes the
 * box to the taller of the text and the symbol. It also stores the symbol size and the text in the
 * transform info. Rendering draws the base box, then the text, clipped when it overflows, and
 * leaves the symbol's rectangle in the render context. The after-render step draws the symbol from
 * that rectangle and clears it, so layout, render and after-render must run in that order.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using GrapeCity.DataVisualization.TypeScript;
	using System;
	using Math = GrapeCity.DataVisualization.TypeScript.Math;

	public class _RectangleBoxTextSymbolAnnotation : _RectangleBoxRectangleAnnotation
	{
		/// <summary>
		/// Gap between the symbol and the text, added to the left padding whenever a symbol is
		/// available.
		/// </summary>
		private const double _SYMBOL_TEXT_SPACE = 5.0;
		private string _textValue;
		private readonly TextAnnotationSymbol _symbol;
		private double _maxWidth;
		private readonly Nullable<GrapeCity.DataVisualization.Options.TextOverflow> _overflow;
		private readonly Nullable<GrapeCity.DataVisualization.Options.HAlign> _alignment;
		private Nullable<double> _fixedWidth;

		public Nullable<double> fixedWidth
		{
			get
			{
				return this._fixedWidth;
			}
			// Null, zero or negative values store null, so layout falls back to measuring against
			// maxWidth.
			set
			{
				if (value != null && (value.Value > 0))
				{
					this._fixedWidth = value;
				}
				else
				{
					this._fixedWidth = null;
				}
			}
		}

		public double maxWidth
		{
			get
			{
				return this._maxWidth;
			}
			// NaN and non-positive values are ignored and the previous width is kept; it starts at
			// double.MaxValue, so by default the box takes the measured text width.
			set
			{
				if (!Functions.isNaN(value) && value > 0)
				{
					this._maxWidth = value;
				}
			}
		}

		/// <summary>
		/// Works as both getter and setter: a null argument only reads. Storing an empty string
		/// makes layout return early.
		/// </summary>
		public string _text(string value = null)
		{
			if (value != null)
			{
				this._textValue = value;
			}

			return this._textValue;
		}

		/// <summary>
		/// Once a symbol is available, the left padding grows by the symbol width plus 5. The size
		/// stored by layout is preferred, falling back to the symbol's own size. For example,
		/// padding 4 and symbol width 10 give 19.
		/// </summary>
		protected override double _paddingLeft()
		{
			_BoxTextSymbolTransformInfo transformInfo;
			double x;

			x = 0;

			if (this._padding != null)
			{
				x = this._padding.left.value;
			}

			if (this._symbol._available())
			{
				transformInfo = this._getMatrixTransformInfo() as _BoxTextSymbolTransformInfo;
				if (transformInfo.symbolSize != null)
				{
					x += transformInfo.symbolSize.width + _SYMBOL_TEXT_SPACE;
				}
				else
				{
					x += this._symbol.SymbolSize.width + _SYMBOL_TEXT_SPACE;
				}
			}

			return x;
		}

		public GrapeCity.DataVisualization.Options.ITextPlotTextSymbolOption symbol
		{
			get
			{
				return this._symbol.symbol;
			}
			set
			{
				this._symbol.symbol = value;
			}
		}

		public _RectangleBoxTextSymbolAnnotation
		(
			GrapeCity.DataVisualization.Options.IPaddingOption margin,
			GrapeCity.DataVisualization.Options.IPaddingOption padding,
			GrapeCity.DataVisualization.Options.AnnotationPosition postion,
			GrapeCity.DataVisualization.Options.Placement placement,
			Nullable<GrapeCity.DataVisualization.Options.TextOverflow> overflow,
			Nullable<GrapeCity.DataVisualization.Options.HAlign> textAlignment)
			: base(
				margin,
				padding,
				postion,
				placement,
				GrapeCity.DataVisualization.Options.AnnotationAlign.Middle,
				GrapeCity.DataVisualization.Options.AnnotationAlign.Center)
		{
			this._maxWidth = double.MaxValue;
			this._overflow = overflow;
			this._alignment = textAlignment;
			this._symbol = new TextAnnotationSymbol(
				null
				);
		}

		protected GrapeCity.DataVisualization.Options.TextOverflow _textOverflow()
		{
			// Overflow defaults to Wrap when none was given.
			return _NativeExtension._toNonNullEnum(this._overflow, GrapeCity.DataVisualization.Options.TextOverflow.Wrap);
		}

		/// <summary>
		/// With Clip overflow, a missing alignment defaults to Left; otherwise it defaults to
		/// Center.
		/// </summary>
		protected GrapeCity.DataVisualization.Options.HAlign _textAlignment()
		{
			if (this._textOverflow() == GrapeCity.DataVisualization.Options.TextOverflow.Clip)
			{
				return _NativeExtension._toNonNullEnum(this._alignment, GrapeCity.DataVisualization.Options.HAlign.Left);
			}

			return _NativeExtension._toNonNullEnum(this._alignment, GrapeCity.DataVisualization.Options.HAlign.Center);
		}

		protected override IMatrixTransformInfo _createTransformInfo()
		{
			return new _BoxTextSymbolTransformInfo();
		}

		protected override void _layoutAnnotation(IRender render, IAttachmentAgent agent, IRenderContext context)
		{
			string text;
			IMultiLineStringMetricsResult metrics;
			double symHeight;
			Nullable<double> imgOptWidth;
			double width;
			double availableWidth;

			// With no text, base layout is skipped and the size and transform info stay as they
			// were.
			if (this._textValue == null || this._textValue == "")
			{
				return;
			}

			text = this._textValue;
			symHeight = 0;

			if (this._symbol._available())
			{
				symHeight = this._symbol.SymbolSize.height;
			}

			imgOptWidth = this.fixedWidth;

			if (imgOptWidth != null)
			{
				width = imgOptWidth.Value;
				metrics = render.measureMultiLineString(text, width - this._strokeWidth(), this._textOverflow(), null);
				// Height is the larger of the text and symbol heights plus the stroke; text 14,
				// symbol 16 and stroke 1 give 17.
				this.height = (metrics.size.height > symHeight ? metrics.size.height : symHeight) + this._strokeWidth();
				this.width = width;
			} // if
			else
			{
				availableWidth = this.maxWidth;
				metrics = render.measureMultiLineString(text, availableWidth - this._strokeWidth(), this._textOverflow(), null);
				this.height = (metrics.size.height > symHeight ? metrics.size.height : symHeight) + this._strokeWidth();
				// Width is the measured text width plus the stroke, never more than maxWidth.
				this.width = Math.Min(metrics.size.width + this._strokeWidth(), availableWidth);
			} // else

			{
				// _paddingLeft and _renderAnnotation read the symbol size and text saved here.
				var transformInfo = (this._getMatrixTransformInfo() as _BoxTextSymbolTransformInfo);
				transformInfo.symbolSize = this._symbol.SymbolSize.clone();
				transformInfo.text = this._textValue;
			}

			base._layoutAnnotation(render, agent, context);
		}

		protected override void _afterRender(IRender render, IRenderContext context)
		{
			IRectangle symbolRect;

			// No connection point means the annotation was not placed, so nothing is drawn or
			// cleared.
			if (this.__transformInfo().connectionPoint == null)
			{
				return;
			}

			symbolRect = context._textAnnotationSymbolRect;

			// Draws only when _renderAnnotation recorded a rectangle. The default #666666 fill and
			// stroke of width 1 are overlaid by the symbol's own style.
			if (this._symbol._available() && symbolRect != null)
			{
				var style = _StyleUtility._buildStyle(
					null, "#666666",
					null, "#666666", 1,
					null,
					null
					);
				_OptionUtility._applyOverlayStyleOption(style, this.symbol.style);
				render.drawGroup(
					null,
					null,
					this._matrix,
					groupRender =>
					{
						this._symbol._render(groupRender, symbolRect, style);
					});
			}

			// Clears the shared context slot so a later annotation does not pick up this
			// rectangle.
			if (symbolRect != null)
			{
				context._textAnnotationSymbolRect = null;
			}
		}

		protected override void _renderAnnotation(IRender render, IRenderContext context)
		{
			var transformInfo = this._getMatrixTransformInfo() as _BoxTextSymbolTransformInfo;
			double strokeWidth, top, left, textWidth, textHeight, symTop;
			GrapeCity.DataVisualization.Options.TextOverflow textOverflow;
			IMultiLineStringMetricsResult metrics;
			IRectangle defaultTextRect;

			// Returning here also skips drawing the base box.
			if (transformInfo.text == null || transformInfo.connectionPoint == null)
			{
				return;
			}

			strokeWidth = this._strokeWidth();
			textOverflow = this._textOverflow();
			top = this.top + (strokeWidth / 2) + this._paddingTop();
			left = this.left + (strokeWidth / 2) + this._paddingLeft();
			// Inner size is the box size minus the stroke plus 0.001; width 50 and stroke 2 give
			// 48.001, so text exactly 48 wide does not trigger clipping below.
			textWidth = transformInfo.width - strokeWidth + 0.001;
			textHeight = transformInfo.height - strokeWidth + 0.001;
			metrics = render.measureMultiLineString(transformInfo.text, textWidth, textOverflow, null);
			// Centres the text vertically in the inner height, but never above the top when the
			// text is taller.
			symTop = top + Math.Max((textHeight - metrics.size.height) / 2, 0);
			defaultTextRect = new Rect(
				left, symTop,
				textWidth, metrics.size.height
			);
			// The box is drawn first so the text sits on top; it is still drawn when the inner
			// area is empty.
			base._renderAnnotation(render, context);

			if (textWidth <= 0 || textHeight <= 0)
			{
				return;
			}

			render.drawGroup(
				null,
				null,
				this._matrix,
				groupRender =>
				{
					IRegion region = null;
					double symbolTop, paddingLeft;

					// A clip region is built only when the text exceeds the inner area; otherwise
					// a null region draws it unclipped.
					if (metrics.size.width > textWidth || metrics.size.height > textHeight)
					{
						region = RegionBuilder.defaultRegionBuilder.buildRectangleRegion(left, top, textWidth, textHeight);
					}

					groupRender.drawGroup(
						null,
						region,
						null,
						textRender =>
						{
							textRender.drawMultiLineString(transformInfo.text, defaultTextRect, textOverflow, this._textAlignment(), null, null, null);
						});

					if (this._symbol._available())
					{
						// The symbol is centred on the inner height, and its x uses only the
						// padding left, so it sits in the space _paddingLeft reserved before the
						// text.
						symbolTop = top + (textHeight - transformInfo.symbolSize.height) / 2;
						paddingLeft = 0;
						if (this._padding != null)
						{
							paddingLeft = this._padding.left.value;
						}

						// _afterRender picks up this rectangle through the context and draws the
						// symbol.
						context._textAnnotationSymbolRect = new Rect(
							this.left + this._strokeWidth() / 2 + paddingLeft, symbolTop,
							transformInfo.symbolSize.width, transformInfo.symbolSize.height
						);
					}
				});
		}
	}
}
