/*
 * Cartesian text notes that are grouped under a host text item. Each note binds to its host's
 * attachment manager and builds a rectangle-box text-and-symbol annotation from the text-group
 * overlay option. Its text, symbol and style come from that option and from per-data properties.
 * Binding runs first, through _bindCoordinateValue or _bindPointView, and only a successful bind
 * adopts the host's parent view or registers the note on a point. Before layout, the annotation's
 * width is capped by the plot width, and the group layouter then sizes the note against the inner
 * and outer rotated rectangles it is given. The last two classes only change how the identity hash
 * is built.
 */
using System;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _GroupedTextXyCoordinatePointCartesianAnnotationOverlayItemView : _XyCoordinateValueCartesianAnnotationOverlayItemView, IGroupedTextXyCoordinateValueCartesianAnnotationOverlayItemView, IXyCoordinateValueCartesianAnnotationOverlayItemView, ICartesianAnnotationOverlayItemView, IAnnotationOverlayItemView, IOverlayItemView, IView, IQueryInterface, IHoverView, IIdentityView, ISupportConditionalFormattingRuleView, IViewModel, IModel, ICartesianOverlayItemView, IInnerAndOutterRotateRectLayouter, ITextGroupOverlayItemModel, ITextOverlayItemModel, IOverlayItemModel
    {
        /// <summary>
        /// Text item whose attachment manager this note joins; when it is null, no binding ever
        /// succeeds.
        /// </summary>
        private readonly ITextXyCoordinateValueCartesianAnnotationOverlayItemView _hostItemView;
        /// <summary>
        /// Cached base style built on first use by _getBasicAnnotationStyle; later calls reuse it
        /// without rereading the option.
        /// </summary>
        private IStyle _style;

        public _GroupedTextXyCoordinatePointCartesianAnnotationOverlayItemView(ICartesianAnnotationOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView, ITextXyCoordinateValueCartesianAnnotationOverlayItemView hostItemView)
            : base(overlayView, overlayGroupView)
        {
            this._hostItemView = hostItemView;
        }

        public ITextPlotTextSymbolOption symbol
        {
            get
            {
                return this._rectangleBoxTextSymbolAnnotation().symbol;
            }
            set
            {
                this._rectangleBoxTextSymbolAnnotation().symbol = value;
            }
        }

        public string text
        {
            get
            {
                // Reads the per-data "text" property, passing the option's text as the second
                // argument, and turns the result into a string or null.
                return _AnyTypeUtility._toStringOrNull(this._innerProperty("text", this._option().text, false));
            }
        }

        public ITextStyleOption textStyle
        {
            get
            {
                // Style overrides come only from per-data properties; with none, null is returned
                // so the later style step adds nothing.
                var dataTextStyle = this._innerProperty("textStyle", null, false);
                if (dataTextStyle == null)
                {
                    return null;
                }

                // Copies the data values into a new option object, so the caller gets a
                // _TextStyleOption and not the raw data value.
                var textStyle = new _TextStyleOption(null, false);
                _Util.deepAssign(textStyle, dataTextStyle);
                return textStyle;
            }
        }

        public _RectangleBoxTextSymbolAnnotation _rectangleBoxTextSymbolAnnotation()
        {
            return this._annotation as _RectangleBoxTextSymbolAnnotation;
        }

        public ITextGroupOverlayOption _option()
        {
            // Null when the overlay's option is not an ITextGroupOverlayOption; every member that
            // reads _option() relies on that cast succeeding.
            return this._getAnnotationOverlayView()._getAnnotationOverlayDefinition()._getAnnotationOverlayOption() as ITextGroupOverlayOption;
        }

        private bool _bindHostAttachmentManager()
        {
            if (this._hostItemView != null)
            {
                // Joins the host's attachment manager under the "Host" key; the parent view is
                // taken from the host only when this succeeds, and false is returned when there is
                // no host.
                var bound = this._bindAttachmentManager(this._hostItemView._hostAttachmentManager(), "Host");
                if (bound)
                {
                    this.___parentView = this._hostItemView._getParentView();
                }

                return bound;
            }
            return false;
        }

        public override void _bindCoordinateValue(ICoordinateValue coordinateValue)
        {
            // The coordinate value itself is not used; the note is placed through its host.
            this._bindHostAttachmentManager();
        }

        public override void _bindPointView(ICartesianPointView pointView)
        {
            if (this._bindHostAttachmentManager())
            {
                // Only a bound note is added to the point's overlay items, so an unbound one is
                // never listed there.
                pointView._overlayItemViews().push(this);
            }
        }

        protected override IAnnotation _createAnnotation()
        {
            // Position, placement, overflow and alignment all come from the group option, with the
            // first two arguments left null; rotation, symbol and fixed width are set on the new
            // object.
            return new _RectangleBoxTextSymbolAnnotation(
                null, null, this._option().position, this._option().placement, this._option().textStyle.overflow, this._option().textStyle.alignment)
            {
                rotate = this._option().angle,
                symbol = this._option().symbol,
                fixedWidth = this._option().width,
            };
        }

        public override void initialize()
        {
            base.initialize();
            // Runs after base.initialize, then writes the option's symbol onto the annotation
            // returned by _rectangleBoxTextSymbolAnnotation.
            var symbol = this._option().symbol;

            this._rectangleBoxTextSymbolAnnotation().symbol = symbol;
        }

        protected override void _customizeAnnotation(IAnnotation annotation)
        {
            var tx = annotation as _RectangleBoxTextSymbolAnnotation;
            var text = this.text;
            // Excel-style expressions go through the expression parser; any other text has its
            // bound-value placeholders resolved against the parent view.
            if (_OverlayExpression._isExcelExpression(text))
            {
                tx._text(this._parseExcelExpression(text));
            }
            else
            {
                tx._text(AnnotationLib._parseTextBoundValues(this.parent, text));
            }
        }

        public override void _runConditionalFormatRules()
        {
            base._runConditionalFormatRules();
            _RectangleBoxTextSymbolAnnotation anno = this._rectangleBoxTextSymbolAnnotation();

            // Without a proxy or a "symbol" result, the symbol is left as it was.
            var proxy = this._proxy();
            if (proxy == null)
            {
                return;
            }
            PropertyValueResult symbol = proxy.get("symbol", true);

            if (symbol == null)
            {
                return;
            }
            if (symbol.value == null)
            {
                // A null rule value removes the symbol; any other value is merged into the
                // existing symbol rather than replacing it.
                anno.symbol = null;
            }
            else
            {
                _Util.deepAssign(anno.symbol, symbol.value);
            }
        }

        protected override void _beforeAnnotationLayout()
        {
            // Runs before each layout so that text never grows wider than the current plot
            // rectangle.
            this._rectangleBoxTextSymbolAnnotation().maxWidth = this._ownerView._getPlotView()._rectangle().width;
        }

        private IStyle _getBasicAnnotationStyle()
        {
            if (this._style == null)
            {
                this._style = _StyleUtility._buildStyle(null, "none", null, "#666666", 0d, null, null);
                _OptionUtility._applyOverlayStyleOption(this._style, this._option().style);
            }
            return this._style;
        }

        protected override void _customizeAnnotationStyle(IAnnotation annotation)
        {
            // Works on a clone so the cached base style is not changed. Layers go from the base
            // style to black text fill, the view's style, the option's text style and then the
            // per-data text style, each applied over the one before.
            var annotationStyle = _StyleCloneMaker._styleCloneMaker._cloneOf(this._getBasicAnnotationStyle());
            annotationStyle.textFill = "#000000";
            _StyleUtility._applyAllStyle(annotationStyle, this.style);
            _OptionUtility._applyTextStyleOption(annotationStyle, this._option().textStyle);
            _OptionUtility._applyTextStyleOption(annotationStyle, this.textStyle);
            annotation._applyCustomStyle(annotationStyle);
        }

        public _RectangleShape layoutWithInnerAndOutterRotateRect(_RectangleShape inner, _RectangleShape outter)
        {
            var opt = this._option();
            // Entry point for IInnerAndOutterRotateRectLayouter, which reads all alignment and
            // placement settings from the group option.
            return this._layoutWithInnerAndOutterRotateRect(opt.hAlign, opt.vAlign, opt.groupAlign, opt.placement, inner, outter);
        }

        private _RectangleShape _layoutWithInnerAndOutterRotateRect(AnnotationAlign hAlign, AnnotationAlign vAlign, AnnotationAlign? groupAlign, Placement placement, _RectangleShape inner, _RectangleShape outter)
        {
            IPoint center;
            ISize size1, size2;
            Vector pl;
            var tsa = this._rectangleBoxTextSymbolAnnotation();

            // With a group alignment, the note takes a copy of the whole outer rectangle.
            // groupAlign and hAlign both go to the enum helper, which sets the horizontal
            // alignment, and the vertical alignment is not set.
            if (groupAlign.HasValue)
            {
                tsa.hAlign = _NativeExtension._toNonNullEnum<AnnotationAlign>(groupAlign, hAlign);
                return outter.clone() as _RectangleShape;
            }

            center = inner.center;
            var innerCenter = outter.center;
            size1 = inner.size;
            size2 = outter.size;
            // The offset from the inner center to the outer center. Projecting it onto one axis of
            // the rotated inner rectangle moves the center along that axis only.
            pl = Vector.pointSub(center, innerCenter);
            tsa.hAlign = hAlign;
            tsa.vAlign = vAlign;

            switch (placement)
            {
                // Auto, Top and Bottom stack the note vertically, so the note takes the outer
                // height. Its center moves along the rectangle's own vertical axis, so a rotated
                // note stays in line with its rotation. For example, with no rotation, an inner
                // center of (10, 50) and an outer center of (10, 20) give an offset of (0, -30),
                // which moves the center -30 along y.
                case Placement.Auto:
                case Placement.Top:
                case Placement.Bottom:
                    size1.height = size2.height;
                    // Unit vector from the inner rectangle's left-bottom corner to its left-top
                    // corner, so it follows the rectangle's rotation.
                    var tangentY = Vector.pointSub(inner.leftTop, inner.leftBottom).standard(1d);
                    center = Vector.endPoint(center, tangentY, pl.dot(tangentY));
                    break;
                case Placement.Left:
                case Placement.Right:
                    size1.width = size2.width;
                    // Unit vector from the right-top to the left-top corner; the offset is
                    // projected onto it, so the center moves only along the note's own horizontal
                    // axis.
                    var tangentX = Vector.pointSub(inner.leftTop, inner.rightTop).standard(1d);
                    center = Vector.endPoint(center, tangentX, pl.dot(tangentX));
                    break;
            }

            // The result keeps the inner rectangle's angle. For any other placement value, the
            // inner center and size are returned unchanged.
            return new _RectangleShape(center.x, center.y, size1.width, size1.height, inner.angle);
        }

        public override IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IInnerAndOutterRotateRectLayouter":
                    return this;
            }
            // Names other than the layouter interface are first asked of the annotation and then
            // of the base view.
            return this._rectangleBoxTextSymbolAnnotation().queryInterface(name) ?? base.queryInterface(name);
        }
    }

    public class _GroupedTextXyPointCartesianAnnotationOverlayItemView : _GroupedTextXyCoordinatePointCartesianAnnotationOverlayItemView
    {
        protected readonly ICartesianPointView _pointView;

        public _GroupedTextXyPointCartesianAnnotationOverlayItemView(ICartesianAnnotationOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView, ICartesianPointView pointView, ITextXyCoordinateValueCartesianAnnotationOverlayItemView hostItemView)
            : base(overlayView, overlayGroupView, hostItemView)
        {
            this._pointView = pointView;
        }

        protected override string _createIdentityContent()
        {
            // Hashes the point's id together with the owner's id, so each point under one owner
            // gets its own identity.
            return _Util.HashCode("overlay-item" + this._pointView._id() + this._ownerView._id());
        }
    }

    public class _TextXyCoordinateValueAnnotationOverlayItemView : _TextXyCoordinatePointAnnotationOverlayItemView
    {
        public _TextXyCoordinateValueAnnotationOverlayItemView(ICartesianAnnotationOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView, string groupName)
            : base(overlayView, overlayGroupView, groupName)
        {
        }

        protected override string _createIdentityContent()
        {
            // Uses the owner's id and the number of item views it holds when this runs; for
            // example, an owner with 2 items hashes "overlay-item" followed by its id and "2".
            return _Util.HashCode("overlay-item" + this._ownerView._id() + this._ownerView._getAnnotationOverlayItemViews().Count.ToString());
        }
    }
}
