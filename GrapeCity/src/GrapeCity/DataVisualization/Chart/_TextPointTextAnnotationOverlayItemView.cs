/*
 * Point overlay item that shows text in a _RectangleBoxTextSymbolAnnotation configured from the
 * overlay's ITextGroupOverlayOption. Text is either evaluated as an Excel-style expression or has
 * bound values filled in from the parent. The style is layered from a cached base style, a default
 * black text fill, the option's text style, this item's style and then its own text style.
 * Conditional format rules can replace or clear the symbol. Placement against inner and outer
 * rotated rectangles is exposed through queryInterface.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _TextPointTextAnnotationOverlayItemView : _TextPointAnnotationOverlayItemView, IInnerAndOutterRotateRectLayouter, ITextGroupOverlayItemModel
	{
		/// <summary>
		/// Built once by _buildStyle and never reset in this class, so later changes to the option
		/// style are not picked up.
		/// </summary>
		private IStyle styleBaseSelf;

		public _TextPointTextAnnotationOverlayItemView(IAnnotationOverlayView overlayView, ICartesianPointView pointView) : base(overlayView, pointView)
		{
		}

		public ITextPlotTextSymbolOption symbol
		{
			get
			{
				#region contract

				#endregion

				return this._rectangleBoxTextSymbolAnnotation().symbol;
			}
			set
			{
				#region contract

				#endregion

				this._rectangleBoxTextSymbolAnnotation().symbol = value;
			}
		}

		public string text
		{
			get
			{
				#region contract

				#endregion

				// The option's text is passed to _innerProperty as the fallback; the result is
				// converted to a string or null.
				return _AnyTypeUtility._toStringOrNull(this._innerProperty("text", this._option().text));
			}
		}
		public ITextStyleOption textStyle
		{
			get
			{
				#region contract

				#endregion

				var textStyle = this._innerProperty("textStyle");
				if (textStyle == null) return null;

				// A fresh _TextStyleOption is filled by deep assignment, so callers get a new
				// object on every read.
				var result = new _TextStyleOption();
				_Util.deepAssign(result, textStyle);
				return result;
			}
		}

		public _RectangleBoxTextSymbolAnnotation _rectangleBoxTextSymbolAnnotation()
		{
			#region contract

			#endregion

			// The as cast returns null when the annotation is of another type.
			return this._annotation as _RectangleBoxTextSymbolAnnotation;
		}

		public ITextGroupOverlayOption _option()
		{
			#region contract

			#endregion

			return this._getAnnotationOverlayView()._getAnnotationOverlayDefinition()._getAnnotationOverlayOption() as ITextGroupOverlayOption;
		}

		protected override IAnnotation _createAnnotation()
		{
			#region contract

			#endregion

			// The annotation is created from within the base constructor; rotation, symbol and
			// fixed width are taken from the option.
			return new _RectangleBoxTextSymbolAnnotation(null, null, this._option().position, this._option().placement, this._option().textStyle.overflow, this._option().textStyle.alignment)
			{
				rotate = this._option().angle,
				symbol = this._option().symbol,
				fixedWidth = this._option().width,
			};
		}

		protected override void _customizeAnnotation(IAnnotation annotation)
		{
			var anno = annotation as _RectangleBoxTextSymbolAnnotation;
			var text = this.text;
			// Excel-style expressions are evaluated; any other text has bound values resolved
			// against the parent.
			if (_OverlayExpression._isExcelExpression(text))
			{
				anno._text(this._parseExcelExpression(text));
			}
			else
			{
				anno._text(AnnotationLib._parseTextBoundValues(this.parent, text));
			}
		}

		public override void initialize()
		{
			#region contract

			#endregion

			base.initialize();

			// Initialization sets the symbol back to the option's symbol, replacing any symbol
			// assigned earlier.
			this._rectangleBoxTextSymbolAnnotation().symbol = this._option().symbol;
		}

		public override void _runConditionalFormatRules()
		{
			#region contract

			#endregion

			base._runConditionalFormatRules();

			var annotation = this._rectangleBoxTextSymbolAnnotation();

			if (this._proxy() != null)
			{
				//局部属性的临时结果，相当于函数体里面的局部变量
				var result5 = this._proxy().GetValue("symbol", true);
				// A null result leaves the symbol untouched, and a null value clears it. Any other
				// value is deep-assigned into the existing symbol object rather than replacing it.
				if (result5 != null)
				{
					if (result5.value != null)
					{
						// 深拷贝
						_Util.deepAssign(annotation.symbol, result5.value);
					}
					else
					{
						annotation.symbol = null;
					}
				}
			}
		}

		protected override void _beforeAnnotationLayout()
		{
			#region contract

			#endregion

			base._beforeAnnotationLayout();
			// Text width is capped at the plot area width.
			this._rectangleBoxTextSymbolAnnotation().maxWidth = this._ownerView._getPlotView()._rectangle().width;
		}

		private IStyle _buildStyle()
		{
			if (this.styleBaseSelf == null)
			{
				// The base style is created and overlaid with the option style only on the first
				// call.
				this.styleBaseSelf = _StyleUtility._buildStyle(null, "none", null, "#666666", 0, null, null);

				_OptionUtility._applyOverlayStyleOption(styleBaseSelf, this._option().style);
			}
			return this.styleBaseSelf;
		}

		protected override void _customizeAnnotationStyle(IAnnotation annotation)
		{
			#region contract

			#endregion

			// The cached base style is cloned so that per-call changes below never alter the
			// cache.
			var style = _StyleCloneMaker._styleCloneMaker._cloneOf(
				this._buildStyle()//Style
			);

			// The layers below are applied in order, so each later layer overrides this default
			// and the earlier layers.
			style.textFill =
			   "#000000"; //默认前景色：黑

			_OptionUtility._applyTextStyleOption(style, this._option().textStyle);

			//应用一包样式
			_StyleUtility._applyAllStyle(style, this.style);

			_OptionUtility._applyTextStyleOption(style, this.textStyle);
			annotation._applyCustomStyle(style);
		}

		public _RectangleShape layoutWithInnerAndOutterRotateRect(_RectangleShape inner, _RectangleShape outter)
		{
			#region contract

			#endregion

			var option = this._option();

			return this._merge(option.hAlign, option.vAlign, option.groupAlign, option.placement, inner, outter);
		}

		private _RectangleShape _merge(GrapeCity.DataVisualization.Options.AnnotationAlign hAlign, GrapeCity.DataVisualization.Options.AnnotationAlign vAlign, GrapeCity.DataVisualization.Options.AnnotationAlign? groupAlign, GrapeCity.DataVisualization.Options.Placement placement, _RectangleShape inner, _RectangleShape outter)
		{
			// When a group alignment is set, it (or hAlign as fallback) drives horizontal
			// alignment, and an unchanged copy of the outer rectangle is returned.
			if (groupAlign != null)
			{
				this._rectangleBoxTextSymbolAnnotation().hAlign = _NativeExtension._toNonNullEnum(groupAlign, hAlign);
				return (outter.clone() as _RectangleShape);
			}

			var center = inner.center;
			var outterCenter = outter.center;
			var size = inner.size;
			var outterSize = outter.size;
			// Vector from the outer center to the inner center, projected onto an inner axis
			// below.
			var offset = Vector.pointSub(center, outterCenter);

			this._rectangleBoxTextSymbolAnnotation().hAlign = hAlign;
			this._rectangleBoxTextSymbolAnnotation().vAlign = vAlign;

			switch (placement)
			{
				case GrapeCity.DataVisualization.Options.Placement.Top:
				case GrapeCity.DataVisualization.Options.Placement.Auto:
				case GrapeCity.DataVisualization.Options.Placement.Bottom:
					// Vertical placements take the outer height, and the center moves along the
					// inner box's unit up axis by the projection of offset onto it. For example,
					// offset (3,4) with axis (0,-1) gives -4.
					size.height = outterSize.height;

					var upDirection = Vector.pointSub(inner.leftTop, inner.leftBottom).standard();
					center = Vector.endPoint(center, upDirection, offset.dot(upDirection));
					break;
				case GrapeCity.DataVisualization.Options.Placement.Left:
				case GrapeCity.DataVisualization.Options.Placement.Right:
					size.width = outterSize.width;

					var leftDirection = Vector.pointSub(inner.leftTop, inner.rightTop).standard();
					center = Vector.endPoint(center, leftDirection, offset.dot(leftDirection));
					break;
			}

			// The result keeps the inner rotation angle; placements not listed keep the inner size
			// and center unchanged.
			return (new _RectangleShape(center.x, center.y, size.width, size.height, inner.angle));
		}

		public override IQueryInterface queryInterface(string name)
		{
			// The layouter interface is answered by this item first, then the annotation is asked,
			// then the base class.
			if (name == "IInnerAndOutterRotateRectLayouter") return this;

			var result = this._rectangleBoxTextSymbolAnnotation().queryInterface(name);
			if (result != null) return result;

			return base.queryInterface(name);
		}
	}
}
