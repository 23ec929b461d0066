/*
 * Builds chart overlay annotations that attach text to individual cartesian points. The abstract
 * base binds each item to its point view and allows layout and rendering only while that binding
 * is in the "View" state. The concrete view creates a rectangle-box text-symbol annotation from
 * the overlay option. Its text is resolved either as an Excel expression or as bound values, and
 * its style is layered from defaults, option, item style and item text style. Rectangle layout
 * either takes the outer rectangle for group alignment or moves the inner one onto the outer along
 * an axis chosen by placement.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using System.Text.Json;
	using GrapeCity.DataVisualization.Options;

	public class _TextPointTextAnnotationOverlayItemView : _TextPointAnnotationOverlayItemView, IInnerAndOutterRotateRectLayouter, ITextGroupOverlayItemModel
	{
		public _TextPointTextAnnotationOverlayItemView(IAnnotationOverlayView overlayView, ICartesianPointView pointView) : base(overlayView, pointView) { }

		public ITextPlotTextSymbolOption symbol
		{
			get => this._rectangleBoxTextSymbolAnnotation().symbol;
			set => this._rectangleBoxTextSymbolAnnotation().symbol = value;
		}

		public string text
		{
			get => _AnyTypeUtility._toStringOrNull(this._innerProperty("text", this._option().text, false));
		}

		public ITextStyleOption textStyle
		{
			get
			{
				// A null property yields null. Otherwise its values are deep-assigned onto a new
				// _TextStyleOption instead of returning the raw property object.
				var textStyle = this._innerProperty("textStyle", null, false);
				if (textStyle == null)
					return null;

				var result = new _TextStyleOption(default(JsonElement?), false);
				_Util.deepAssign(result, textStyle);
				return result;
			}
		}

		public _RectangleBoxTextSymbolAnnotation _rectangleBoxTextSymbolAnnotation() { return this._annotation as _RectangleBoxTextSymbolAnnotation; }

		public ITextGroupOverlayOption _option() { return this._getAnnotationOverlayView()._getAnnotationOverlayDefinition()._getAnnotationOverlayOption() as ITextGroupOverlayOption; }

		/// <summary>
		/// Called from the base constructor before this class's constructor body runs, so it reads
		/// only the overlay option. The option's textStyle must be non-null here because its
		/// overflow and alignment are read directly.
		/// </summary>
		protected override IAnnotation _createAnnotation()
		{
			return new _RectangleBoxTextSymbolAnnotation(
				null,
				null,
				this._option().position,
				this._option().placement,
				this._option().textStyle.overflow,
				this._option().textStyle.alignment)
			{
				rotate = this._option().angle,
				symbol = this._option().symbol,
				fixedWidth = this._option().width
			};
		}
		protected override void _customizeAnnotation(IAnnotation annotation)
		{
			_RectangleBoxTextSymbolAnnotation _annotation = annotation as _RectangleBoxTextSymbolAnnotation;
			string text = this.text;
			// The text string decides the route: Excel expressions are evaluated, and any other
			// text is resolved against the parent's bound values.
			if (_OverlayExpression._isExcelExpression(text))
			{
				_annotation._text(this._parseExcelExpression(text));
			}
			else
			{
				_annotation._text(AnnotationLib._parseTextBoundValues(this.parent, text));
			}
		}
		public override void initialize()
		{
			base.initialize();
			var symbol = this._option().symbol;
			this._rectangleBoxTextSymbolAnnotation().symbol = symbol;
		}
		public override void _runConditionalFormatRules()
		{
			base._runConditionalFormatRules();
			var annotation = this._rectangleBoxTextSymbolAnnotation();
			// With no proxy or no "symbol" result, the symbol set in initialize stays. A result
			// whose value is null clears the symbol, and a non-null value is deep-assigned onto
			// the existing symbol.
			if (this._proxy() == null)
				return;
			var result = this._proxy().get("symbol", true);
			if (result == null)
				return;
			if (result.value != null)
			{
				_Util.deepAssign(annotation.symbol, result.value);
			}
			else
			{
				annotation.symbol = null;
			}
		}

		protected override void _beforeAnnotationLayout()
		{
			// Caps the annotation width at the current plot rectangle width before each layout.
			this._rectangleBoxTextSymbolAnnotation().maxWidth = this._ownerView._getPlotView()._rectangle().width;
		}

		private IStyle _style = null;
		/// <summary>
		/// Built on the first call, with no fill and a #666666 stroke plus the option's overlay
		/// style, then cached in _style and reused.
		/// </summary>
		private IStyle _overlayStyle()
		{
			if (this._style == null)
			{
				this._style = _StyleUtility._buildStyle(null, "none", null, "#666666", 0, null, null);
				_OptionUtility._applyOverlayStyleOption(this._style, this._option().style);
			}
			return this._style;
		}

		protected override void _customizeAnnotationStyle(IAnnotation annotation)
		{
			// Works on the result of _cloneOf so the cached base style is not edited. Each later
			// step overrides earlier ones: black text fill, then option text style, then item
			// style, then item text style, so per-item settings win.
			var style = _StyleCloneMaker._styleCloneMaker._cloneOf(this._overlayStyle());
			style.textFill = "#000000";

			_OptionUtility._applyTextStyleOption(style, this._option().textStyle);
			_StyleUtility._applyAllStyle(style, this.style);
			_OptionUtility._applyTextStyleOption(style, this.textStyle);
			annotation._applyCustomStyle(style);
		}
		public _RectangleShape layoutWithInnerAndOutterRotateRect(_RectangleShape inner, _RectangleShape outter)
		{
			var option = this._option();
			return this._layoutRectangle(option.hAlign, option.vAlign, option.groupAlign, option.placement, inner, outter);
		}

		private _RectangleShape _layoutRectangle(AnnotationAlign hAlign, AnnotationAlign vAlign, AnnotationAlign? groupAlign, Placement placement, _RectangleShape inner, _RectangleShape outter)
		{
			var annotation = this._rectangleBoxTextSymbolAnnotation();
			// When groupAlign is set, placement and vAlign are ignored, hAlign comes from
			// groupAlign, and the result is a clone of the outer rectangle.
			if (groupAlign.HasValue)
			{
				annotation.hAlign = _NativeExtension._toNonNullEnum(groupAlign, hAlign);
				return outter.clone() as _RectangleShape;
			}

			IPoint point = inner.center;
			IPoint center = outter.center;

			ISize size1 = inner.size;
			ISize size2 = outter.size;
			Vector pv = Vector.pointSub(point, center);

			annotation.hAlign = hAlign;
			annotation.vAlign = vAlign;

			// Top, Bottom and Auto take the outer height and move the inner center along the inner
			// rectangle's vertical unit axis by the projection of the center difference. Left and
			// Right do the same with the width and horizontal axis. Any other placement keeps the
			// inner geometry.
			switch (placement)
			{
				case Placement.Auto:
				case Placement.Top:
				case Placement.Bottom:
					size1.height = size2.height;
					var standardVector = Vector.pointSub(inner.leftTop, inner.leftBottom).standard(1);
					point = Vector.endPoint(point, standardVector, pv.dot(standardVector));
					break;
				case Placement.Left:
				case Placement.Right:
					size1.width = size2.width;
					var horSV = Vector.pointSub(inner.leftTop, inner.rightTop).standard(1);
					point = Vector.endPoint(point, horSV, pv.dot(horSV));
					break;
			}
			return new _RectangleShape(point.x, point.y, size1.width, size1.height, inner.angle);
		}

		public override IQueryInterface queryInterface(string name)
		{
			// The item answers this name itself; other names go to the annotation first and fall
			// back to the base only when it returns null.
			if (name == "IInnerAndOutterRotateRectLayouter")
				return this;

			IQueryInterface value = this._rectangleBoxTextSymbolAnnotation().queryInterface(name);
			if (value == null)
				return base.queryInterface(name);
			return value;
		}
	}
	public abstract class _TextPointAnnotationOverlayItemView : _AnnotationOverlayItemView
	{
		protected readonly ICartesianPointView _pointView;
		public _TextPointAnnotationOverlayItemView(IAnnotationOverlayView overlayView, ICartesianPointView pointView) : base(overlayView)
		{
			this._pointView = pointView;
			// Calls the virtual _createAnnotation during construction, so overrides must not
			// depend on derived-class fields.
			this._updateAnnotation(this._createAnnotation());
			ICoordinateValue offset = AnnotationLib._parseCoordinateValue(this._ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption().offset);
			// A null parse result means no offset, and the annotation offsets stay unchanged.
			if (offset != null)
			{
				this._annotation.xOffset = offset.x;
				this._annotation.yOffset = offset.y;
			}
			this._bindPointView(pointView);
		}
		protected abstract IAnnotation _createAnnotation();
		protected override string _createIdentityContent()
		{
			// Combines the point id with the owner overlay id, so the same point in the same
			// overlay always hashes to the same identity.
			return _Util.HashCode("overlay-item" + this._pointView._id() + this._ownerView._id());
		}
		public IAnnotationOverlayView _textAnnotationOverlayView()
		{
			return this._ownerView;
		}
		public void _bindPointView(ICartesianPointView pointView)
		{
			if (pointView == null)
				return;

			AttachmentAgentManager talker = pointView._getAttachmentAgentManager();
			// The parent view is set only when the attachment binding succeeds, and the "View"
			// bind state gates layout and render readiness below.
			if (this._bindAttachmentManager(talker, "View"))
			{
				this.___parentView = pointView;
			}
		}

		protected override bool _isLayoutContextReady()
		{
			if (this.bindStateType == "View")
				return base._isLayoutContextReady();
			return false;
		}

		protected override bool _isRenderContextReady()
		{
			if (this.bindStateType == "View")
				return base._isRenderContextReady();
			return false;
		}
	}
}
