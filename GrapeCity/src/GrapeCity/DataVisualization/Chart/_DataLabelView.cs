/*
 * Represents a chart data label: it keeps the label text and option, builds a text view on first
 * use that measures, lays out and draws that text, and reports the label's area as a rotated
 * rectangle for shape queries and hit testing. Callers set a text angle in radians and a location
 * before drawing. Drawing rotates the text around that location, and turns it an extra half turn
 * when the angle points left. Subclasses supply overflow, text alignment and the base style, and
 * the style, text style and text view are each cached after their first creation.
 */
using GrapeCity.DataVisualization.Options;
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _DataLabelView<TOwnerView,TOption> : _BaseView<TOwnerView>, IDataLabelView, IOverlapLabelView, IDataLabelModel, IShapeModel where TOwnerView:IView,IViewModel where TOption: IDataLabelOption{

        private ITextView _bTextView;

        protected abstract TextOverflow _textOverflow();

        protected abstract HAlign? _textAlignment();

        protected abstract IStyle _createStyle();

        protected abstract IColor _defaultStrokeColor();

        /// <summary>
        /// Angle in radians, since drawing passes it to cosine and subtracts Math.PI from it; null
        /// means the shape has no rotation and drawing applies no transform.
        /// </summary>
        private double? _textAngle;

        private IPoint _textLocation;

        private IStyle _styleValue;

        private IStyle _textStyleValue;

        /// <summary>
        /// Stored through _setOverlap and read through _getOverlap; nothing in this class acts on
        /// it.
        /// </summary>
        private bool _overlap = false;

        private TOption _optionValue;

        public TOption __option
        {
            get
            {
                return _optionValue;
            }
            private set 
            {
                _optionValue = value;
            }
        }

        private string _textValue;

        public string __text
        {
            get
            {
                return _textValue;
            }
            private set
            {
                _textValue = value;
            }
        }

        public _DataLabelView(TOwnerView ownerView, IDataLabelContent content, TOption option) :base(ownerView)
        {
            this.__text = content.text;
            this.__option = option;
        }

        public void _layoutLabel(IRender render, IRenderContext context)
        {
            
        }

        public _RectangleShape _rectangleShape()
        {
            return this._rotatedRectangle();
        }

        private IPoint _startPointValue;

        public IPoint _startPoint
        {
            get { return _startPointValue; }
            set { _startPointValue = value; }
        }

        private IPoint _endPointValue;

        public IPoint _endPoint
        {
            get { return _endPointValue; }
            set { _endPointValue = value; }
        }

        public double? _getTextAngle()
        {
            return _textAngle;
        }

        public void _setTextAngle(double? value)
        {
            _textAngle=value;
        }

        public IPoint _getTextLocation()
        {
            return _textLocation;
        }

        public void _setTextLocation(IPoint value)
        {
            this._textLocation = value;
        }

        public _RectangleShape _rotatedRectangle()
        {
            IRectangle rec = this._textView()._getRectangle();
            double center_x = rec.center.x;
            double center_y = rec.center.y;
            double width = rec.width;
            double height = rec.height;
            var angle = this._getTextAngle();
            // A null angle becomes 0, so an unrotated label still yields a rectangle, for example
            // a 40 by 12 box centred at (100, 50) with angle 0.
            double angle1;
            if (angle != null)
            {
                angle1 = angle.Value;
            }
            else
            {
                angle1 = 0;
            }

            return new _RectangleShape(center_x, center_y, width, height, angle1);
        }

        public IShape _shape()
        {
            return _rotatedRectangle();
        }

        /// <summary>
        /// Both model interfaces resolve to this object itself; any other name is passed to the
        /// base view.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IDataLabelModel":
                case "IShapeModel":
                    return this;
                default:
                    return base.queryInterface(name);

            }
        }

        protected HAlign _hAlign()
        {
            return HAlign.Left;
        }

        protected IStyle _style()
        {
            if (this._styleValue == null)
            {
                this._styleValue = this._createStyle();
            }
            return this._styleValue;
        }

        IStyle _textStyle()
        {
            if (this._textStyleValue == null)
            {
                // The text style is cloned from _style(), so the base style is created first and
                // the text style begins with its values.
                this._textStyleValue = _StyleCloneMaker._styleCloneMaker._cloneOf(this._style());
            }
            return this._textStyleValue;
        }

        protected IPaddingOption _paddings()
        {
            // Every label gets the same padding of 2 units on all four sides.
            double padding = 2;
            return _PaddingUtility._buildPadding(padding, padding, padding, padding);
        }

        public ITextView _textView()
        {
            if (this._bTextView == null)
            {
                // The text view is created once, with this label as its owner, left horizontal and
                // middle vertical alignment, and the cached base and text styles, so later calls
                // reuse these values.
                this._bTextView = new _TextView(this, this.__text
                  , this._textOverflow(), this._paddings(), this._hAlign(),
                  VAlign.Middle, this._style(), this._textStyle(), this._textAlignment(), null);
            }
            return this._bTextView;
        }

        public IRectangleViewMetricsResult _measure(IRender render, ISize suggestedSize)
        {
            
            return this._textView()._measure(render, suggestedSize);
        }

        protected virtual void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            this._textView()._layout(render, rectangle, context);
        }

        public virtual void _layout(IRender render, IRectangle rectangle, IRenderContext context)
        {
            this._layoutContent(render, rectangle, context);
        }

        /// <summary>
        /// Moves the label by shifting the left and top of the text view's rectangle in place; for
        /// example left 10, top 20 with dx 5 and dy -3 become left 15, top 17.
        /// </summary>
        public void _translate(double dx, double dy)
        {
            IRectangle rect=this._textView()._getRectangle();
            rect.left += dx;
            rect.top += dy;
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            IMatrix transform = null;

            var location = this._getTextLocation();
            var angle = this._getTextAngle();
            var map2Inner = false;

            // A negative cosine marks an angle pointing left; for example 2.5 radians has cosine
            // about -0.80, so the text is rotated by 2.5 - π, about -0.64, instead.
            if (GrapeCity.DataVisualization.TypeScript.Math.cos(angle) < 0)
            {
                map2Inner = true;
            }

            if (angle.HasValue && location != null)
            {
                if (map2Inner)
                {
                    transform = _MatrixUtility._buildRotateMatrix(angle.Value - Math.PI, location);
                }
                else if (angle.Value != 0)
                {
                    transform = _MatrixUtility._buildRotateMatrix(angle.Value, location);
                }
            }

            // The transform is assigned on every draw, so a null value removes any rotation left
            // from an earlier draw.
            this._textView()._transform = transform;
            this._textView()._render(render, context);
        }

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            // A label on another z-level returns null at once and does not consult the base view.
            if (this._zLevel != currentZLevel)
            {
                return null;
            }

            var shape = this._rotatedRectangle();

            if (shape != null && _ShapeUtil._shapeContainsPoint(shape, point))
            {
                var result = new HitTestResult(point, this, this, ElementType.DataPointLabel, null);
                // When the point lies inside the label but the prediction rejects the result, the
                // method returns null instead of falling back to the base hit test.
                if (prediction == null || prediction.predicate(result))
                {
                    return result;
                }

                return null;
            }

            return base._hitTest(point, currentZLevel, prediction);
        }

        public bool _getOverlap()
        {
            return this._overlap;
        }

        public void _setOverlap(bool value)
        {
            this._overlap = value;
        }

        public override bool _isVisible()
        {
            var ownerView = this._ownerView;

            // A hidden owner hides the label whatever its own visibility flag says.
            if (!ownerView._isVisible())
            {
                return false;
            }

            return base._isVisible();
        }

        public string text
        {
            get { return this.__text; }
        }

        public bool visible
        {
            get { return this._visible; }
            set { this._visible = value; }
        }

        public IViewModel parent { get { return this._ownerView; } }

        public ElementType ElementKind
        {
            get
            {
                return ElementType.DataPointLabel;
            }
        }

        public List<IShape> shapes
        {
            // Each read builds a new list holding one rotated rectangle, computed from the text
            // view's current rectangle and angle.
            get { return new List<IShape> {this._shape()}; }
        }
    }
}
