/*
 * Base for views that lay out legend content inside an owning legend view. By default, measuring
 * yields a zero size, hit testing yields null, enlarging yields null and intersection tests report
 * false. The scrollable extent comes from the owning legend view.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _LegendContentView : _ScrollableView<ILegendView>, ILegendContentView
    {
        public _LegendContentView(ILegendView legendView)
            :base(legendView)
        {
        }

        public ILegendView _legendView() => _ownerView;

        private const string ClassName = "gcdv-content";

        protected override string _getClassName()
        {
            // The content class name is applied only while scrolling is possible; otherwise null
            // is returned.
            if (!_canScroll())
            {
                return null;
            }
            return ClassName;
        }

        public virtual Orientation _orientation()
        {
            // Orientation falls back from the legend's own option to the plot area's legend
            // option, then to the config's legend option, and finally to Vertical when all three
            // are null.
            return _NativeExtension._toNonNullEnum<Orientation>(_legendView()._option.orientation ?? _legendView()._getPlotAreaView()._getDefinition()._plotAreaOption.legend.orientation ??  _legendView()._getPlotAreaView()._getDefinition()._dvConfigOption.legend.orientation, Orientation.Vertical);
        }

        public override bool _canScroll()
        {
            if (!base._canScroll())
            {
                return false;
            }
            // Scrolling needs both the base check and the owning legend view to allow it.
            return _legendView()._canScroll();
        }

        public virtual bool _intersectWith(_RectangleShape rotatedRectangle)
        {
            return false;
        }

        public override IRectangleViewMetricsResult _measure(IRender render, ISize suggestedSize)
        {
            return new _RectangleViewMetricsResult(new Size(0, 0));
        }

        public override ISize _getLogicSize()
        {
            // The logical size is taken from the legend view's scroll content size, not from this
            // view's zero-size measurement.
            return _legendView()._getScrollContentSize();
        }

        public virtual ISize _enlarge()
        {
            return null;
        }

        public virtual void _restore()
        {
        }

        protected override HitTestResult _hitTestContent(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction = default)
        {
            return null;
        }
    }
}
