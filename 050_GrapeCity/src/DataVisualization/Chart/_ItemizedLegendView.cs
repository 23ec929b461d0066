/*
 * Itemized legend view that keeps its data model under the itemized type and records the size from
 * each measure pass. It resolves label position, icon colour, wrapping and title through option
 * fallback chains. Item access, content layout, rendering and hit testing are all delegated to the
 * content view made by _createContentView, which must implement IItemizedLegendContentView. Hit
 * testing checks the title first, then the content, then the base view.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ItemizedLegendView : _LegendView, IItemizedLegendModel
    {
        /// <summary>
        /// This is the same object passed to the base constructor, kept under its itemized type so
        /// _data() needs no cast.
        /// </summary>
        private readonly IItemizedLegendDataModel _viewData;

        private ISize _size;
        public ISize size
        {
            get
            {
                return _size;
            }
            set
            {
                _size = value;
            }
        }

        public _ItemizedLegendView(IPlotAreaView plotAreaView, IItemizedLegendDataModel data) : base(plotAreaView, data, data._option, data._kind())
        {
            this._viewData = data;
        }

        protected override double _titleSpace()
        {
        return 0;
        }

        public override IRectangleViewMetricsResult _measure(IRender render, ISize suggestedSize)
        {
            IRectangleViewMetricsResult result = base._measure(render, suggestedSize);
            // The size property therefore reflects the latest _measure call.
            size = result._size;
            return result;
        }

        public System.Collections.Generic.List<ILegendItemModel> items
        {
            get
            {
                // Each read builds a new list from the content view's item views.
                return _defaultItemizedLegendContentView()._legendItemViews().asArray<ILegendItemModel>();
            }
        }

        public Position _labelPosition()
        {
            // Fallback order is this legend's option, then the plot area legend option, then
            // Right.
            var option = _option.labelPosition;
            if (option == null)
            {
                option = _getPlotAreaView()._getDefinition()._plotAreaOption.legend.labelPosition;
            }
            return option._toNonNullEnum(Position.Right);
        }

        public IColor _iconColor()
        {
            // Three levels are checked: this legend's style, the plot area legend style, then the
            // chart-wide config style. The result is null if none of them sets a colour.
            var option = _option.style.iconColor;
            if (option == null)
            {
                option = _getPlotAreaView()._getDefinition()._plotAreaOption.legend.style.iconColor;
            }
            if (option == null)
            {
                option = _getPlotAreaView()._getDefinition()._dvConfigOption.legend.style.iconColor;
            }
            if (option == null)
            {
                return null;
            }
            return _OptionUtility._colorFromOption(option);
        }

        public bool _wrapping()
        {
            var option = _getPlotAreaView()._getDefinition()._plotAreaOption.legend.wrapping;
            if (option == null)
            {
                option = _getPlotAreaView()._getDefinition()._dvConfigOption.legend.wrapping;
            }
            // Wrapping is on unless the plot area or chart config sets it explicitly. This
            // legend's own option is not consulted.
            return option == null ? true : option.Value;
        }

        public override string _title()
        {
            // A title option that converts to a string wins. Otherwise the data model's label
            // builder produces the title.
            var title = _option != null ? _AnyTypeUtility._toStringOrNull(_option.title) : null;
            return (title == null) ? _data()._labelBuilder._build() : title;
        }

        public IItemizedLegendDataModel _data()
        {
            return this._viewData;
        }

        public bool _hasTittle()
        {
            // An empty string counts as having no title.
            return title == null ? false : title.Length > 0;
        }

        public IItemizedLegendContentView _defaultItemizedLegendContentView()
        {
            return _contentView() as IItemizedLegendContentView;
        }

        protected override ILegendContentView _createContentView()
        {
            return new _DefaultItemizedLegendContentView(this, _data());
        }

        protected override void _layoutInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // This is assigned before the base layout call so that call sees the content's current
            // size.
            _contentLogicSize = _defaultItemizedLegendContentView().calcInnerContentSize();
            base._layoutInnerContent(render, rectangle, context);
        }

        protected override void _renderLegendContent(IRender render, IRenderContext context)
        {
            _contentView()._render(render, context);
        }

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            // The view only answers at its own z level. Inside its rectangle the title view is
            // tried before the content view, and any miss falls through to the base test.
            if (_zLevel == currentZLevel)
            {
                var rect = _getRectangle();
                if (rect != null && rect.contains(point))
                {
                    var result = _titleView()._hitTest(point, currentZLevel, prediction);
                    if (result != null)
                    {
                        return result;
                    }

                    result = _contentView()._hitTest(point, currentZLevel, prediction);
                    if (result != null)
                    {
                        return result;
                    }
                }
                return base._hitTest(point, currentZLevel, prediction);
            }
            return null;
        }

        public override IQueryInterface queryInterface(string name)
        {
            // Adds IItemizedLegendModel to the answered names and leaves every other name to the
            // base.
            if (name == nameof(IItemizedLegendModel))
            { return this; }

            return base.queryInterface(name);
        }
    }
}
