/*
 * Legend view that shows one entry per data item. It delegates drawing and hit testing to an item
 * content view and caches its measured size. Label position, icon color, wrapping and title are
 * resolved by falling back from this legend's option to the plot-area legend option and then the
 * config-level legend option, ending with a fixed default.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ItemizedLegendView : _LegendView, IItemizedLegendModel
    {
        private readonly IItemizedLegendDataModel _dataModel;
        private ISize _size;
        public ISize size { get { return this._size; } set { this._size = value; } }
        public _ItemizedLegendView(IPlotAreaView plotAreaView, IItemizedLegendDataModel data) : base(plotAreaView, data, data._option, data._kind())
        {
            this._dataModel = data;
        }

        protected override double _titleSpace()
        {
            // The title takes no reserved space in this legend.
            return 0;
        }

        public override IRectangleViewMetricsResult _measure(IRender render, ISize suggestedSize)
        {
            var result = base._measure(render, suggestedSize);
            // The measured size is cached so it can be read through the size property.
            this.size = result.Size;
            return result;

        }

        /// <summary>
        /// The items are the content view's legend item views, exposed as legend item models.
        /// </summary>
        public System.Collections.Generic.List<ILegendItemModel> items => _defaultItemizedLegendContentView()._legendItemViews().asArray<ILegendItemModel>();

        #region legendView

        public Options.Position _labelPosition()
        {
            var labelPosition = _option.labelPosition;
            if (labelPosition == null)
            {
                // If neither option sets a label position, Right is used.
                labelPosition = _getPlotAreaView()._getDefinition()._plotAreaOption.legend.labelPosition;
            }
            return labelPosition._toNonNullEnum(Options.Position.Right);
        }

        public IColor _iconColor()
        {
            var iconColor = _option.style.iconColor;
            if (iconColor != null)
            {
                return _OptionUtility._colorFromOption(iconColor);
            }
            iconColor = _getPlotAreaView()._getDefinition()._plotAreaOption.legend.style.iconColor;
            if (iconColor != null)
            {
                return _OptionUtility._colorFromOption(iconColor);
            }
            iconColor = _getPlotAreaView()._getDefinition()._dvConfigOption.legend.style.iconColor;
            if (iconColor != null)
            {
                return _OptionUtility._colorFromOption(iconColor);
            }
            // Null means no level sets an icon color.
            return null;
        }

        public bool _wrapping()
        {
            bool? result = null;
            // Wrapping is resolved from the plot-area legend option, then the config-level legend
            // option, and defaults to true when neither sets it.
            if (result == null)
            {
                result = _getPlotAreaView()._getDefinition()._plotAreaOption.legend.wrapping;
            }
            if (result == null)
            {
                result = _getPlotAreaView()._getDefinition()._dvConfigOption.legend.wrapping;
            }
            if (result == null)
            {
                return true;
            }
            return result.Value;
        }

        public override string _title()
        {
            string result = null;
            if (_option != null)
            {
                result = _AnyTypeUtility._toStringOrNull(_option.title);
            }
            if (result != null)
            {
                return result;
            }
            // When there is no option title, or it is not a string, the title is built by the data
            // model's label builder.
            return _data()._labelBuilder._build();
        }

        #endregion

        #region itemized_legendview

        public IItemizedLegendDataModel _data()
        {
            return this._dataModel;
        }

        #endregion

        public bool _hasTittle()
        {
            // True only when the title is non-null and non-empty.
            return title != null && title.Length > 0;
        }

        public IItemizedLegendContentView _defaultItemizedLegendContentView()
        {
            // The cast yields null if the content view does not implement
            // IItemizedLegendContentView.
            return _contentView() as IItemizedLegendContentView;
        }

        protected override ILegendContentView _createContentView()
        {
            // Subclasses override this to supply their own content view, as the Cartesian legend
            // does.
            return new _DefaultItemizedLegendContentView(this, _data());
        }

        protected override void _layoutInnerContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // The content size is recomputed from the items before the base layout runs.
            _contentLogicSize = _defaultItemizedLegendContentView().calcInnerContentSize();
            base._layoutInnerContent(render, rectangle, context);
        }

        protected override void _renderLegendContent(IRender render, IRenderContext context)
        {
            _contentView()._render(render, context);
        }

        public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            // Only hits at this view's own z-level count, and any other level returns null.
            if (_zLevel == currentZLevel)
            {
                var rect = _getRectangle();
                if (rect != null && rect.contains(point))
                {
                    // Inside the rectangle, the title view is tested first and the content view
                    // second. If neither reports a hit, or the point lies outside the rectangle,
                    // the base hit test decides.
                    var t = _titleView()._hitTest(point, currentZLevel, prediction);
                    if (t == null)
                    {
                        t = _contentView()._hitTest(point, currentZLevel, prediction);
                    }
                    if (t != null)
                    {
                        return t;
                    }
                }
                return base._hitTest(point, currentZLevel, prediction);
            }

            return null;
        }

        public override IQueryInterface queryInterface(string name)
        {
            // This adds the itemized legend model to the interfaces that the base view answers.
            if (name == "IItemizedLegendModel")
            {
                return this;
            }
            return base.queryInterface(name);
        }
    }
}
