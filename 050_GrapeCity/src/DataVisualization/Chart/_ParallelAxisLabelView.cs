/*
 * Label view for one parallel axis, holding a title and tick value fixed at construction plus a
 * rectangle that subclasses may replace through _updateRectangle. The owning axis view comes from
 * the base view and reaches subclasses through _axisView.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ParallelAxisLabelView : _BaseView<_AxisView>, IParallelAxisLabelView
    {
        readonly private string _titleText;
        readonly private double _tickValue;
        /// <summary>
        /// Starts as Rect.ReadOnlyRect until a subclass supplies another rectangle.
        /// </summary>
        IRectangle _rect = Rect.ReadOnlyRect;

        public _ParallelAxisLabelView(_AxisView axisView, string title, double tick)
            : base(axisView)
        {
            _titleText = title;
            _tickValue = tick;
        }

        public IRectangle _rectangle()
        {
            return _rect;
        }

        protected void _updateRectangle(IRectangle value)
        {
            _rect = value;
        }

        public string _title()
        {
            return _titleText;
        }

        public double _tick()
        {
            return _tickValue;
        }

        protected _AxisView _axisView()
        {
            // _ownerView is the axis view handed to the base constructor.
            return _ownerView;
        }
    }
}
