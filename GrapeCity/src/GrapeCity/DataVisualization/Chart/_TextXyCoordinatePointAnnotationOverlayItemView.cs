/*
 * Builds and lays out a text annotation that marks a point in an XY cartesian chart overlay.
 * Option values come from the overlay definition through option112, and the item's own text and
 * textStyle properties are applied on top of them. Grouped item views can be attached to the item;
 * after layout the item computes a box around the text and those views, then moves them all
 * together along the text's direction.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using System;
	using System.Collections.Generic;

	using Array = System.Array;

	public abstract class _TextXyCoordinatePointAnnotationOverlayItemView : _XyCoordinateValueCartesianAnnotationOverlayItemView
	, ITextXyCoordinateValueCartesianAnnotationOverlayItemView
	{
		/// <summary>
		/// Grouped views added through _attach; _layoutGroupedViews lays out each one and moves
		/// each one.
		/// </summary>
		private readonly List<IGroupedTextXyCoordinateValueCartesianAnnotationOverlayItemView> _groupedItemViews = new List<IGroupedTextXyCoordinateValueCartesianAnnotationOverlayItemView>();
		private readonly string _ownGroupName;

		public _TextXyCoordinatePointAnnotationOverlayItemView(ICartesianAnnotationOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView, string groupName)
			: base(overlayView, overlayGroupView)
		{
			this._ownGroupName = groupName;
		}

		public string text
		{
			get
			{
				// Looks up the item's "text" property, with the overlay option's text as the
				// second argument, and gives the result as a string or null.
				return _AnyTypeUtility._toStringOrNull(_innerProperty("text", this.option112().text, false));
			}
		}

		public GrapeCity.DataVisualization.Options.ITextStyleOption textStyle
		{
			get
			{
				// Returns null when the item has no "textStyle" property; otherwise it
				// deep-assigns that property onto a new _TextStyleOption.
				var t = _innerProperty("textStyle", null, false);
				if (t == null)
				{
					return null;
				}
				var t2 = new GrapeCity.DataVisualization.Options._TextStyleOption(default(System.Text.Json.JsonElement?), false);
				_Util.deepAssign(t2, t);
				return t2;
			}
		}

		public List<IGroupedTextXyCoordinateValueCartesianAnnotationOverlayItemView> _getGroupedViews()
		{
			return this._groupedItemViews;
		}

		public string _groupName()
		{
			return this._ownGroupName;
		}

		/// <summary>
		/// Null views are ignored, and so is a view that is already in the list.
		/// </summary>
		public void _attach(IGroupedTextXyCoordinateValueCartesianAnnotationOverlayItemView itemView)
		{
			if (itemView == null)
			{
				return;
			}
			if (GrapeCity.DataVisualization.TypeScript.ArrayExtension.indexOf(this._groupedItemViews, itemView) != -1)
			{
				return;
			}
			GrapeCity.DataVisualization.TypeScript.ArrayExtension.push(this._groupedItemViews, new IGroupedTextXyCoordinateValueCartesianAnnotationOverlayItemView[] { itemView });
		}

		public AttachmentAgentManager _hostAttachmentManager()
		{
			return new AttachmentAgentManager(new AttachmentAgent[] { new _CartesianCoordinatePointTextAnnotationOverlayItemViewAttachmentAgent(this) });
		}

		/// <summary>
		/// Yields null when the overlay option is not an ITextOverlayOption.
		/// </summary>
		public GrapeCity.DataVisualization.Options.ITextOverlayOption option112()
		{
			return this._ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption() as GrapeCity.DataVisualization.Options.ITextOverlayOption;
		}

		public _PositionTextAnnotation _positionTextAnnotation()
		{
			return this._annotation as _PositionTextAnnotation;
		}

		protected override IAnnotation _createAnnotation()
		{
			var textAnnotation = new _PositionTextAnnotation(this.option112().textStyle.overflow, this.option112().textStyle.alignment);
			textAnnotation.position = this.option112().position;
			textAnnotation.placement = this.option112().placement;
			textAnnotation.rotate = this.option112().angle;
			textAnnotation.fixedWidth = this.option112().width;
			return textAnnotation;
		}

		private IStyle _cachedTemplateStyle;

		/// <summary>
		/// Built on the first call and cached, so later changes to the overlay style option do not
		/// reach it.
		/// </summary>
		private IStyle _templateStyle()
		{
			if (this._cachedTemplateStyle == null)
			{
				this._cachedTemplateStyle = _StyleUtility._buildStyle(default(double?), "none", default(double?), "#666666", new double?(0d), null, default(bool?));
				_OptionUtility._applyOverlayStyleOption(this._cachedTemplateStyle, this._ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption().style);
			}
			return this._cachedTemplateStyle;
		}

		/// <summary>
		/// Starts from the result of _cloneOf, not the cached template itself. Each later step can
		/// override the one before it: black text fill, then the overlay text style, then the item
		/// style, then the item's own textStyle.
		/// </summary>
		protected override void _customizeAnnotationStyle(IAnnotation annotation)
		{
			var
			curStyle = _StyleCloneMaker._styleCloneMaker._cloneOf(this._templateStyle());
			curStyle.textFill = "#000000";
			_OptionUtility._applyTextStyleOption(curStyle, this.option112().textStyle);
			_StyleUtility._applyAllStyle(curStyle, this.style);
			_OptionUtility._applyTextStyleOption(curStyle, this.textStyle);
			annotation._applyCustomStyle(curStyle);
		}

		protected override void _customizeAnnotation(IAnnotation annotation)
		{
			// Excel-style expressions are evaluated with _parseExcelExpression and the method
			// returns early; any other text goes through the bound-value parsing.
			var
			@this = annotation as _PositionTextAnnotation;
			var
			text = this.text;
			if (_OverlayExpression._isExcelExpression(text))
			{
				@this.text = this._parseExcelExpression(text);
				return;
			}
			@this.text = AnnotationLib._parseTextBoundValues(this.parent, text);
		}

		protected override void _beforeAnnotationLayout()
		{
			// Limits the text width to the width of the plot rectangle.
			_positionTextAnnotation().maxWidth = this._cartesianAnnotationOverlayView()._getCartesianPlotView()._rectangle().width;
		}

		protected override void _layoutContent(IRender render, IRenderContext context)
		{
			base._layoutContent(render, context);
			this._layoutGroupedViews(render, context);
		}

		/// <summary>
		/// Grouped views are laid out first because _calcOutterBox measures them. If the text
		/// annotation has no shape, nothing is moved.
		/// </summary>
		private void _layoutGroupedViews(IRender render, IRenderContext context)
		{
			foreach (var item in this._groupedItemViews)
			{
				item._layout(render, context);
			}
			_RectangleShape boundingBox = this._positionTextAnnotation()._toShape();
			if (boundingBox == null)
			{
				return;
			}
			var outerBox = _CartesianCoordinatePointTextAnnotationOverlayItemViewAttachmentAgent._calcOutterBox(boundingBox, this._groupedItemViews);
			var center = outerBox.center;
			var rectangleAnnotation = _PositionRectangleAnnotation._createTemplateFrom(this._positionTextAnnotation());
			rectangleAnnotation.width = outerBox.size.width;
			rectangleAnnotation.height = outerBox.size.height;
			rectangleAnnotation._layout(render, context);
			var rectangleShape = rectangleAnnotation._toShape();
			double
			dx = 0.0,
			dy = 0.0;
			// Unit vector along the text box angle. The text and its views are moved only by the
			// part of the offset between the two centers that lies along this vector. For angle 0
			// the direction is (1,0), so an offset of (10,-5) gives a dot product of 10, and only
			// x changes.
			var direction = new Vector(GrapeCity.DataVisualization.TypeScript.Math.cos(boundingBox.angle), GrapeCity.DataVisualization.TypeScript.Math.sin(new double?(boundingBox.angle)));
			var offset = Vector.pointSub(center, rectangleShape.center);
			IPoint endPoint = Vector.endPoint(center, direction, offset.dot(direction));
			dx = endPoint.x - center.x;
			dy = endPoint.y - center.y;
			// The text annotation and every grouped view get the same translation, so they keep
			// their positions relative to each other.
			if (dx != 0.0 || dy != 0.0)
			{
				(this._positionTextAnnotation()._getMatrixTransformInfo() as _AnchoredTransformInfo).translate(dx, dy);
				foreach (var item in this._groupedItemViews)
				{
					item._rectangleBoxTextSymbolAnnotation().__transformInfo().translate(dx, dy);
				}
			}
		}
	}



	public class _TextXyPointAnnotationOverlayItemView : _TextXyCoordinatePointAnnotationOverlayItemView
	{
		protected readonly ICartesianPointView _pointView;

		public _TextXyPointAnnotationOverlayItemView(ICartesianAnnotationOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView, ICartesianPointView pointView, string groupName)
			: base(overlayView, overlayGroupView, groupName)
		{
			this._pointView = pointView;
		}

		/// <summary>
		/// The identity is a hash of a fixed prefix, the point view id and the owner view id.
		/// </summary>
		protected override string _createIdentityContent()
		{
			return _Util.HashCode("overlay-item" + this._pointView._id() + this._ownerView._id());
		}
	}

}
