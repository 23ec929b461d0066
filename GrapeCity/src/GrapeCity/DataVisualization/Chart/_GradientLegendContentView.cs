using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _GradientLegendContentView : _LegendContentView, ILinearLegendContentView
    {
        private readonly _LegendAxisView _axisView;

        public _GradientLegendContentView(ILinearLegendView gradientLegendView,ILinearLegendDataModel data) : base(gradientLegendView)
        {
            _axisView = new _LegendAxisView(this, data._linearColor(_angle()), _gradientLegendView()._option.gradient, data._format());
        }

        public ILinearLegendView _gradientLegendView()
        {
            return _ownerView as ILinearLegendView;
        }

        public _LegendAxisView _legendAxisView()
        {
            return _axisView;
        }

        public override bool _intersectWith(_RectangleShape rotatedRectangle)
        {
            var rectangle = _legendAxisView()._rectangle();
            if (rectangle.contains(rotatedRectangle.leftTop) ||
                rectangle.contains(rotatedRectangle.leftBottom) ||
                rectangle.contains(rotatedRectangle.rightTop) ||
                rectangle.contains(rotatedRectangle.rightBottom))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public override IRectangleViewMetricsResult _measure(IRender render, ISize suggestedSize)
        {
            return _axisView._measure(render, suggestedSize);
        }

        protected override void _renderInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            base._renderInnerContent(render, rectangle, context);
            _legendAxisView()._render(render, context);
        }

        protected override HitTestResult _hitTestContent(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            HitTestResult hitTestResult = _axisView._hitTest(point, currentZLevel, prediction);
            if (hitTestResult != null)
            {
                return hitTestResult;
            }

            return base._hitTestContent(point, currentZLevel, prediction);
        }

        protected override void _layoutInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            _axisView._position(rectangle.left, rectangle.top);
        }

        ///<summary>
        ///._angle.
        ///</summary>
        private double _angle()
        {
            double angle;
            switch (_orientation())
            {
                case Orientation.Vertical:
                    angle = 90d;
                    break;
                default:
                    angle = 360d;
                    break;
            }
            return angle;
        }

        ///<summary>
        ///._getTicks.
        ///</summary>
        public List<double> _getTicks()
        {
            return _gradientLegendView()._data()._ticks();
        }
    }

}
