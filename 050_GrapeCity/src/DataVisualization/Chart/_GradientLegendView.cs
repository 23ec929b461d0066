/*
 * Shows a chart legend as a color gradient with a tick axis. The legend view takes its title from
 * the option's title and otherwise from the data model's label builder, and it cannot be built
 * unless the model reports itself available. Its content view builds one legend axis from the
 * model's linear color, at an angle chosen by orientation, and hands measuring, layout, drawing
 * and hit testing to that axis. Each tick holds a value and label text, measures that text, and
 * reports its size along and across the axis by orientation.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _GradientLegendView : _LegendView, ILinearLegendView
    {

        /// <summary>
        /// The same model object also goes to the base constructor; keeping it as the linear type
        /// lets _data return it without a cast.
        /// </summary>
        private readonly ILinearLegendDataModel _dataModel;

        public override string _title()
        {
            // Only a null result falls back to the label builder, so any non-null converted option
            // title is used as is.
            string value = null;

            if (_option != null)
            {
                value = _AnyTypeUtility._toStringOrNull(_option.title);
            }

            if (value != null)
            {
                return value;
            }

            return _data()._labelBuilder._build();
        }

        public _GradientLegendView(IPlotAreaView plotAreaView, ILinearLegendDataModel data) : base(plotAreaView, data, data._option, data._kind())
        {
            // A model that is not available stops construction, so every view of this type has a
            // usable model.
            if (!data._getAvailable())
            {
                throw new AssertError(ErrorCode.UnexpectedValue, data);
            }

            this._dataModel = data;
        }

        public ILinearLegendDataModel _data()
        {
            return _dataModel;
        }

        /// <summary>
        /// Reads the base title member and is true only when it is non-null with at least one
        /// character.
        /// </summary>
        public bool _hasTittle()
        {
            return title != null && title.Length > 0;
        }

        protected override ILegendContentView _createContentView()
        {
            return new _GradientLegendContentView(this, _data());
        }

        /// <summary>
        /// Draws the content view that _createContentView supplies.
        /// </summary>
        protected override void _renderLegendContent(IRender render, IRenderContext context)
        {
            _contentView()._render(render, context);
        }
    }

    public class _GradientLegendContentView : _LegendContentView, ILinearLegendContentView
    {

        private readonly _LegendAxisView _axisView;

        public _GradientLegendContentView(ILinearLegendView gradientLegendView, ILinearLegendDataModel data) : base(gradientLegendView)
        {
            // The axis is built in the constructor, so orientation must already be known from the
            // owner; _gradientLegendView casts the owner, so an owner that is not a linear legend
            // view gives null here and the option read fails.
            this._axisView = new _LegendAxisView(this, data._linearColor(_gradientAngle()), _gradientLegendView()._option.gradient, data._format());
        }

        public ILinearLegendView _gradientLegendView()
        {
            return _ownerView as ILinearLegendView;
        }


        public _LegendAxisView _legendAxisView()
        {
            return _axisView;
        }

        /// <summary>
        /// Counts as intersecting only when at least one of the four corners falls inside the axis
        /// rectangle; a shape that crosses the axis with every corner outside does not count.
        /// </summary>
        public override bool _intersectWith(_RectangleShape rotatedRectangle)
        {

            IRectangle axisRectangle = _legendAxisView()._rectangle();
            return axisRectangle.contains(rotatedRectangle.leftTop)
                || axisRectangle.contains(rotatedRectangle.leftBottom)
                || axisRectangle.contains(rotatedRectangle.rightTop)
                || axisRectangle.contains(rotatedRectangle.rightBottom);
        }

        public override IRectangleViewMetricsResult _measure(IRender render, ISize suggestedSize)
        {
            // The content size is the axis size; nothing is added around it.
            return _axisView._measure(render, suggestedSize);
        }

        protected override void _renderInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // Base content is drawn first, so the axis is painted on top of it.
            base._renderInnerContent(render, rectangle, context);
            _legendAxisView()._render(render, context);
        }

        protected override HitTestResult _hitTestContent(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            // A hit on the axis wins; the base test runs only when the axis reports none.
            HitTestResult result = _axisView._hitTest(point, currentZLevel, prediction);
            if (result != null)
            {
                return result;
            }

            return base._hitTestContent(point, currentZLevel, prediction);
        }

        protected override void _layoutInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // Only the top-left corner is passed on; the axis keeps the size it measured.
            _axisView._position(rectangle.left, rectangle.top);
        }

        /// <summary>
        /// Horizontal legends get 90 and all others get 360; the value feeds the model's linear
        /// color.
        /// </summary>
        private double _gradientAngle()
        {
            if (_orientation() == _OrientationKind.Horizontal)
            {
                return 90;
            }

            return 360;
        }

        public List<double> _getTicks()
        {
            // Reads through the owner view, so it follows the same model the owner holds.
            return _gradientLegendView()._data()._ticks();
        }
    }

    public class _GradientLegendTick
    {

        private readonly string _text;

        private readonly bool _isHorizontal;

        /// <summary>
        /// Starts at 0 in the constructor and is otherwise only changed through its setter.
        /// </summary>
        private double _actualDistance;

        private IPoint _start;

        private IPoint _end;

        private IPoint _labelLeftBottom;

        private IPoint _labelCenter;

        private double _value;

        private ISize _size;

        public double actualDistance
        {
            get
            {
                return this._actualDistance;
            }
            set
            {
                this._actualDistance = value;
            }
        }

        public IPoint start
        {
            get
            {
                return this._start;
            }
            set
            {
                this._start = value;
            }
        }

        public IPoint end
        {
            get
            {
                return this._end;
            }
            set
            {
                this._end = value;
            }
        }

        public IPoint labelLeftBottom
        {
            get
            {
                return this._labelLeftBottom;
            }
            set
            {
                this._labelLeftBottom = value;
            }
        }

        public IPoint labelCenter
        {
            get
            {
                return this._labelCenter;
            }
            set
            {
                this._labelCenter = value;
            }
        }

        public double value
        {
            get
            {
                return this._value;
            }
            set
            {
                this._value = value;
            }
        }

        public ISize size
        {
            get
            {
                return this._size;
            }
            set
            {
                this._size = value;
            }
        }

        public _GradientLegendTick(double value, string text, bool isHorizontal)
        {
            this.actualDistance = 0;
            this.value = value;
            this._text = text;
            this._isHorizontal = isHorizontal;

        }

        /// <summary>
        /// Must run before _sumSide or _maxSide, which read size.
        /// </summary>
        public void _measure(IRender render)
        {
            size = render.measureSingleLineString(this._text);
        }

        public double _sumSide()
        {
            // Extent along the axis: a 40 by 12 label gives 40 when horizontal and 12 when
            // vertical.
            if (this._isHorizontal)
            {
                return this.size.width;
            }

            return this.size.height;
        }

        public double _maxSide()
        {
            // Extent across the axis: the same 40 by 12 label gives 12 when horizontal and 40 when
            // vertical.
            if (this._isHorizontal)
            {
                return this.size.height;
            }

            return this.size.width;
        }

        public void _renderTick(IRender render)
        {
            // start and end are never set in this class, so they must be assigned before drawing.
            render.drawLine(this.start.x, this.start.y, this.end.x, this.end.y, null, null);
        }

        public void _renderLabel(IRender render)
        {
            // A rotation of 0 about the label center, so the text is drawn level from its
            // left-bottom point.
            IMatrix rotateMatrix = _MatrixUtility._buildRotateMatrix(0, this.labelCenter);
            render.drawSingleLineString(this._text, this.labelLeftBottom.x, this.labelLeftBottom.y, null, rotateMatrix);
        }
    }
}
