/*
 * Represents the gridline drawn at one tick of an axis view; subclasses supply the drawn shape,
 * the hit-test shape and how the line is hidden. The constructor stores the tick and the
 * major/minor flag, then sets the line width once from the axis definition's major or minor grid
 * style. If that style has no stroke width, it uses the default line style instead. The parent and
 * the orientation both come from the owning axis view. Hit testing checks the z-level, then the
 * hit-test shape, before building a gridline result.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _BaseGridLineView : _BaseView<IAxisView>, IGridLineView, IViewModel
    {
        protected const double _GridlineHittestSpace = 5;
        /// <summary>
        /// Set only in the constructor, so later changes to the axis grid style options do not
        /// change it.
        /// </summary>
        protected readonly double _width;
        private double _tickValue;
        private bool _isMajorValue;

        public _BaseGridLineView(IAxisView axisView, double tick, bool isMajor = true)
            : base(axisView)
        {
            this._tick = tick;
            this.isMajor = isMajor;
            // Example: a major line whose majorGridStyle has strokeWidth 2 gets width 2, and with
            // a null strokeWidth it takes the default line style's width.
            if (isMajor)
            {
                if (this._majorGridStyle().strokeWidth != null)
                    this._width = (double)this._majorGridStyle().strokeWidth.Value;
                else
                    this._width = (double)this._defaultMajorGridStyle().strokeWidth.Value;
            }
            else if (this._minorGridStyle().strokeWidth != null)
                this._width = (double)this._minorGridStyle().strokeWidth.Value;
            else
                this._width = (double)this._defaultMinorGridStyle().strokeWidth.Value;
        }

        public GrapeCity.DataVisualization.Options.ElementType ElementKind
        {
            get
            {
                return GrapeCity.DataVisualization.Options.ElementType.GridLine;
            }
        }

        public IViewModel parent
        {
            get
            {
                return (IViewModel)this._axisView();
            }
        }

        public List<IShape> shapes
        {
            get
            {
                // A new single-item list is built on each read, holding whatever _shape() returns
                // at that moment.
                return new List<IShape>()
        {
          this._shape()
        };
            }
        }

        public Orientation orientation
        {
            get
            {
                // An axis definition orientation of 0 gives Horizontal, and any other value gives
                // Vertical.
                if (this._axisView()._getDefinition()._orientation == 0)
                    return Orientation.Horizontal;
                return Orientation.Vertical;
            }
        }

        public bool isMajor
        {
            get
            {
                return this._isMajorValue;
            }
            private set
            {
                this._isMajorValue = value;
            }
        }

        public override IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                // Both interface names resolve to this object, and any other name is passed to the
                // base view.
                case "IGridLineModel":
                case "IShapeModel":
                    return (IQueryInterface)this;
                default:
                    return base.queryInterface(name);
            }
        }

        public double _tick
        {
            get
            {
                return this._tickValue;
            }
            private set
            {
                this._tickValue = value;
            }
        }

        /// <summary>
        /// Implementations receive the positions of the lines on the other axis.
        /// </summary>
        public abstract void _unvisualizeGridline(List<double> otherAxisLinePositions);

        public override HitTestResult _hitTest(
          IPoint point,
          int currentZLevel,
          IPrediction<HitTestResult> prediction)
        {
            // A line on a different z-level reports no hit and does not consult the base.
            if (this._zLevel != currentZLevel)
                return (HitTestResult)null;
            _BaseShape ts = this._hitTestShape();
            // With no hit-test shape, or a point outside it, the base hit test decides.
            if (ts == null || !_ShapeUtil._shapeContainsPoint(ts, point))
                return base._hitTest(point, currentZLevel, prediction);
            HitTestResult hitTestResult = new HitTestResult(point, (IViewModel)this, (IView)this, GrapeCity.DataVisualization.Options.ElementType.GridLine, null);
            // A hit that the prediction rejects returns null rather than falling back to the base.
            if (prediction == null || prediction.predicate(hitTestResult))
                return hitTestResult;
            return (HitTestResult)null;
        }

        protected abstract IShape _shape();

        protected abstract _BaseShape _hitTestShape();

        protected IAxisView _axisView()
        {
            return this._ownerView;
        }

        protected GrapeCity.DataVisualization.Options.ILineStyleOption _minorGridStyle()
        {
            return this._axisView()._getDefinition()._option.minorGridStyle;
        }

        protected IStyle _defaultMinorGridStyle()
        {
            return _ViewUtility._defaultLineStyle();
        }

        protected GrapeCity.DataVisualization.Options.ILineStyleOption _majorGridStyle()
        {
            return this._axisView()._getDefinition()._option.majorGridStyle;
        }

        protected IStyle _defaultMajorGridStyle()
        {
            return _ViewUtility._defaultLineStyle();
        }
    }
}
