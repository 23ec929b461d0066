/*
 * Adds the "Scatter" plot type to the chart pipeline. A plugin turns scatter options into a plot
 * definition. From there the plot view builds group views, each group builds series views, and
 * each series builds one symbol point view per data point, with the view class chosen by axis
 * mode. The plot view also adds x padding for category data, hit-tests point background shapes and
 * reads the symbols option. A legend builder supplies the scatter legend symbol, and a text
 * encodings builder picks XY or summed value encodings and yields no text content encodings.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Linq;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ScatterCartesianLegendSymbolViewBuilder : _LegendSymbolViewBuilder
    {
        public _ScatterCartesianLegendSymbolViewBuilder(bool showSymbols = false, bool useSymbolStyle = true)
            : base(showSymbols, useSymbolStyle)
        {
        }

        /// <summary>
        /// Creates a new legend symbol view on every call and binds it to the given plot
        /// definition. The showSymbols and useSymbolStyle flags only reach the base constructor and
        /// are not read here.
        /// </summary>
        public override ILegendSymbolView _buildLegendSymbolView(IPlotDefinition plotDefinition)
        {
            ILegendSymbolView result = new _CartesianScatterLegendSymbolView();
            result._setPlotDefinition(plotDefinition);
            return result;
        }
    }

    public class _ScatterCartesianPlotDefinitionPlugin : IPlotDefinitionBuilder, IPlugin
    {
        /// <summary>
        /// One shared instance for registration; its name, type and priority are fixed by the
        /// constructor and have private setters.
        /// </summary>
        public static readonly _ScatterCartesianPlotDefinitionPlugin _defaultPlugin = new _ScatterCartesianPlotDefinitionPlugin();

        public _ScatterCartesianPlotDefinitionPlugin()
        {
            PluginName = "Scatter";
            PluginType = "Plot";
            priority = 0;
        }

        /// <summary>
        /// Returns null for any option whose type is not exactly "Scatter", using a case-sensitive
        /// comparison. For a scatter option, the layout resolves the option's data reference to a
        /// data schema before the definition is built.
        /// </summary>
        public IPlotDefinition _buildPlotDefinition(IPlotListLayoutDefinition layoutDefinition, GrapeCity.DataVisualization.Options.IPlotOption option, IPlotDefinitionBuildContext context)
        {
            if ((option.type == "Scatter"))
            {
                return new _ScatterCartesianPlotDefinition(layoutDefinition,
                    layoutDefinition._findDataSchema(option.data),
                    option);
            }

            return null;
        }
        public string PluginName { get; private set; }
        public string PluginType { get; private set; }
        public double priority { get; private set; }

        /// <summary>
        /// Returns this object for the two interface names it implements and null for any other
        /// name. A null name also reaches the default branch and returns null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPlotDefinitionBuilder":
                case "IPlugin":
                    return this;
                default:
                    return null;
            }
        }
    }

    public class _ScatterCartesianGroupView : _BaseCartesianGroupView<ICartesianPlotView, IScatterCartesianSeriesView>
    {
        public _ScatterCartesianGroupView(IScatterCartesianPlotView ownerView, ICartesianGroupDataModel dataModel) :
            base(ownerView, dataModel)
        {
        }

        protected override IScatterCartesianSeriesView _createCartesianSeriesView(ICartesianSeriesDataModel data)
        {
            return new _ScatterCartesianSeriesView(this, data);
        }
    }

    public class _ScatterCartesianPlotView<TOwnerView> : _BaseCartesianPlotView<TOwnerView, ICartesianGroupView, ICartesianSeriesView, ICartesianPointView>, IScatterCartesianPlotView
        where TOwnerView : IPlotListLayoutView
    {
        public _ScatterCartesianPlotView(TOwnerView layoutView, _ScatterCartesianPlotDefinition definition, ICartesianPlotDataModel plotData) :
            base(layoutView, definition, plotData)
        {
        }

        protected override ICartesianGroupView _createCartesianGroupView(ICartesianGroupDataModel data)
        {
            return new _ScatterCartesianGroupView(this, data);
        }

        public override IDataLabelsRender _getDataLabelsRender()
        {
            return new _CartesianSymbolDataLabelsRender(this);
        }

        /// <summary>
        /// Half-slot padding applies only to category data, and only when the axis mode is
        /// Cartesian or the axes are not swapped. For example, category data in a non-Cartesian
        /// mode with swapped axes falls through to the base padding.
        /// </summary>
        protected override double _xPadding()
        {
            if (_dataModel is ICartesianCategoryPlotDataModel)
            {
                if ((_getAxisMode() == AxisMode.Cartesian) || !_swapAxes())
                {
                    return 0.5; //the data plane is category, need to padding by 0.5
                }
            }

            return base._xPadding();
        }

        /// <summary>
        /// Only the plot on the current z level can be hit, and the base hit test takes precedence.
        /// After that, points are scanned in group, series, point order. The first point whose
        /// background shape contains the point and has a background color decides the outcome: it
        /// is returned when there is no prediction or the prediction accepts it, otherwise null is
        /// returned without checking any later point.
        /// </summary>
        override public HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
        {
            if ((_zLevel == currentZLevel))
            {
                HitTestResult baseResult = base._hitTest(point, currentZLevel, prediction);
                if (baseResult != null)
                {
                    return baseResult;
                }

                foreach (ICartesianGroupView groupView in _groupViews)
                {
                    foreach (ICartesianSeriesView seriesView in groupView._getCartesianSeriesViews())
                    {
                        foreach (ICartesianPointView pointView in seriesView._getCartesianPointViews())
                        {
                            IShape shape = pointView._backgroundShape();
                            if ((((shape) != null)))
                            {
                                if (_ShapeUtil._shapeContainsPoint(shape, point))
                                {
                                    // A point with no background color is skipped even when its
                                    // shape contains the point, and scanning moves on to the next
                                    // point.
                                    if ((((pointView.backgroundColor) != null)))
                                    {
                                        var hit = new HitTestResult(point, pointView, pointView, ElementType.DataPoint, null);
                                        if (((prediction) == null) || prediction.predicate(hit))
                                            return hit;
                                        else return null;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Symbols are shown unless the symbols option is explicitly false; a null option counts as
        /// true.
        /// </summary>
        public override bool showSymbol()
        {
            return _NativeExtension._toNonNullBoolean(_definition._plotConfigOption.symbols, true);
        }
    }

    public class _ScatterCartesianSeriesView : _BaseCartesianSeriesView<ICartesianGroupView, ISymbolCartesianPointView>, IScatterCartesianSeriesView
    {
        public _ScatterCartesianSeriesView(ICartesianGroupView ownerView, ICartesianSeriesDataModel data) : base(ownerView, data)
        {
        }

        /// <summary>
        /// Cartesian mode gets an XY symbol view, Radial gets a radial one, and any other mode
        /// falls through to the polygonal view. Each view receives the series' current point view
        /// count as its third argument.
        /// </summary>
        protected override ISymbolCartesianPointView _createCartesianPointView(ICartesianSeriesView seriesView, ICartesianPointDataModel data)
        {
            switch (_getAxisMode())
            {
                case AxisMode.Cartesian:
                    return new _XySymbolCartesianPointView(seriesView, data, seriesView._getPointViews().Count, null);
                case AxisMode.Radial:
                    return new _RadialSymbolCartesianPointView(seriesView, data, seriesView._getPointViews().Count, null);
            }

            return new _PolygonalSymbolCartesianPointView(seriesView, data, seriesView._getPointViews().Count, null);
        }
    }

    public class _TextEncodingsDefinitionBuilder : _CartesianEncodingsDefinitionBuilder
    {
        /// <summary>
        /// Combines the default category encoding builder with a detail list holding only the
        /// single-data-field detail builder, passing true as the list's flag.
        /// </summary>
        public _TextEncodingsDefinitionBuilder() :
            base(DefaultCategoryEncodingBuilder.Instance,
                new _DetailEncodingDefinitionListBuilder(
                    new List<IDetailEncodingDefinitionBuilder>
                    {
                        _SingleDataFieldDetailEncodingDefinitionBuilder._detailEncodingDefinitionBuilder
                    },
                    true)
                )
        {
        }

        /// <summary>
        /// Keeps the input order and drops any option that yields no definition, so an empty option
        /// list or all-null results give an empty list.
        /// </summary>
        protected override List<IValueEncodingDefinition> _createValueEncodingDefinitions(IPlotDefinition plotDefinition, List<IValueEncodingOption> encodingOptions, ICartesianEncodingsDefinitionContext context)
        {
            var list = new List<IValueEncodingDefinition>();
            foreach (var encodingOption in encodingOptions)
            {
                var item = _createValueEncodingDefinition(plotDefinition, encodingOption, context);
                if (item != null)
                {
                    list.push(item);
                }
            }

            return list;
        }

        /// <summary>
        /// XY value encoding is attempted only when the context has no category encoding. If a
        /// category encoding exists, or the XY builder returns null, the value is aggregated with
        /// Sum instead.
        /// </summary>
        protected override IValueEncodingDefinition _createValueEncodingDefinition(IPlotDefinition plotDefinition, IValueEncodingOption encodingOption, ICartesianEncodingsDefinitionContext context)
        {
            if ((context._categoryEncodingDefinition == null))
            {
                IValueEncodingDefinition xyEncodingDefinition = _XyValueEncodingDefinitionBuilder._valueEncodingDefinitionBuilder._buildValueEncodingDefinition(plotDefinition, encodingOption);
                if ((xyEncodingDefinition != null))
                {
                    return xyEncodingDefinition;
                }
            }

            //using default aggregate to 'sum'
            return new _AggregateValueEncodingDefinitionBuilder(Aggregate.Sum)._buildValueEncodingDefinition(plotDefinition, encodingOption);
        }

        /// <summary>
        /// Always returns an empty list, so no text content encoding options are turned into
        /// definitions by this builder.
        /// </summary>
        protected override List<IContentEncodingDefinition> _createTextContentEncodingDefinitions(IPlotDefinition plotDefinition, List<IContentEncodingOption> encodingOptions, ICartesianEncodingsDefinitionContext context)
        {
            return new List<IContentEncodingDefinition>();
        }
    }
}
