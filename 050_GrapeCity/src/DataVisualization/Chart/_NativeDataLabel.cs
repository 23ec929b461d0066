/*
 * Builds and draws the default data labels for options whose scope is "DataPoint". The plugin
 * creates a definition only for that scope. The definition produces an overlay view that, on each
 * draw, picks a layout policy from the owning plot's plugins, lays out the label views and then
 * hands them to the owner view's labels render. The sunburst render draws a label only for a
 * visible, non-empty point at index 0 of its displayable pipeline.
 */
using GrapeCity.DataVisualization.Drawing3D;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// 原生DataLabel的定义。
    /// </summary>
    public class _NativeDataLabelDefinition : _BaseDataLabelDefinition<IPlotConfigTextOption>, INativeDataLabelDefinition
    {
        #region constructor

        /// <summary>
        /// Native labels are always created with OverlayDisplay.Front, so they sit in front of the
        /// plot content.
        /// </summary>
        public _NativeDataLabelDefinition(IPlotDefinition plotDefinition, IPlotConfigTextOption option)
            : base(plotDefinition, option, OverlayDisplay.Front)
        {
        }

        public override ICloneMaker<IDataLabelOption> dataLabelCloneMarker
        {
            get
            {
                return _PlotConfigTextOptionCloneMarker._plotConfigTextOptionCloneMarker;
            }
        }

        public override IDataLabelView _getDataLabelView(IPointView pointView)
        {
            // The point's text is cast with `as`, so a text option of another type reaches
            // _createDataLabelView as null.
            return pointView._createDataLabelView(pointView.text as IPlotConfigTextOption);
        }

        #endregion

        public override IOverlayView _buildOverlayView(IPlotView plotView)
        {
            return new _NativeDataLabelOverlayView(plotView, this);
        }
    }

    /// <summary>
    /// 原生DataLabel的复用容器。
    /// </summary>
    public class _NativeDataLabelOverlayView : _BaseDataLabelOverlayView<IPlotView, INativeDataLabelDefinition>
    {
        #region constructor

        public _NativeDataLabelOverlayView(IPlotView plotView, INativeDataLabelDefinition definition)
            : base(plotView, definition)
        {
        }

        #endregion

        #region nativeDataLabelDefinition

        public INativeDataLabelDefinition _nativeDataLabelDefinition()
        {
            return _definition;
        }

        #endregion

        /// <summary>
        /// Uses the same cast as the definition's _getDataLabelView, so both paths build equivalent
        /// label views for a point.
        /// </summary>
        protected override IDataLabelView _createDataLabelView(IPointView point)
        {
            return point._createDataLabelView(point.text as IPlotConfigTextOption);
        }

        /// <summary>
        /// The policy is looked up afresh on every call from the owner plot's plugin options and
        /// plugin collection, and the lookup may return null.
        /// </summary>
        private IPlotDataLabelViewListLayoutPolicy _getDataLabelViewListLayout()
        {
            return _BuildInNativeDataLabelLayoutBuilderCollection._builders()
                ._nativeDataLabelLayout(
                    _ownerView,
                    _ownerView._getDefinition()._plotConfigOption.plugins,
                    _ownerView._getDefinition()._pluginCollection);
        }

        protected override void _layoutContent(IRender render, IRenderContext context)
        {
            var currentDataLabelViewListLayout = _getDataLabelViewListLayout();
            // With no layout policy, layout is skipped, but _drawView still renders the labels.
            if (currentDataLabelViewListLayout != null)
            {
                currentDataLabelViewListLayout._layoutDataLabelViewList(render, _labelViews(), context);
            }
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            // When the context turns off labels, neither layout nor rendering happens.
            if (!context._renderLabel)
            {
                return;
            }

            // Layout must finish before the render call so that label positions are settled when
            // they are drawn.
            _layoutContent(render, context);
            _ownerView._getDataLabelsRender()._render(render, _labelViews(), context);
        }
    }

    public class _SunburstDataLabelsRender : _DataLabelsRender
    {
        /// <summary>
        /// The overlapping-labels setting from the plot's data-point label option configures how
        /// the base render treats colliding labels.
        /// </summary>
        public _SunburstDataLabelsRender(ISunburstPlotView plot)
            : base(plot._dataPointDataLabelOption().overlappingLabels)
        {

        }

        protected override void _renderDataLabel(IRender render, IRenderContext context, IDataLabelView label)
        {
            var pointView = ((label as IPointDataLabelView)._getPointView()) as _SunburstPointView;

            // Empty or hidden points draw nothing. A label is also skipped unless its point sits
            // at index 0 of the pipeline.
            if (pointView._isEmptyModel() || !pointView._isVisible() ||
                (pointView.queryInterface("IDisplayablePipeLine") as IDisplayablePipeLine)._indexOf(pointView) != 0)
            {
                return;
            }

            label._render(render, context);
        }
    }

    /// <summary>
    /// 可作为各个图表DataLabel的默认插件的对象。
    /// </summary>
    public class _NativeDataLabelPlugin : IDataLabelDefinitionBuilder
    {
        /// <summary>
        /// 默认插件
        /// </summary>
        public static readonly _NativeDataLabelPlugin _defaultPlugin = new _NativeDataLabelPlugin();

        public _NativeDataLabelPlugin() : base()
        {
            name = "Default";
            type = "DataLabelPlugin";
            // Priority 0, name "Default" and type "DataLabelPlugin" identify this instance as a
            // plugin.
            priority = 0;
        }

        public IDataLabelDefinition _buildDataLabelDefinition(
            IPlotDefinition plotDefinition,
            IPlotConfigTextOption option,
            IConfigPluginOption pluginOption)
        {
            // Any other scope, including null, yields null and no definition.
            if (option.scope == "DataPoint")
            {
                return new _NativeDataLabelDefinition(plotDefinition, option);
            }

            return null;
        }

        #region IPlugin

        public string name { get; private set; }

        public string type { get; private set; }

        public double priority { get; private set; }

        /// <summary>
        /// "IPlugin" and "IDataLabelDefinitionBuilder" both resolve to this same instance. Any
        /// other name returns null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPlugin":
                    return this;
                case "IDataLabelDefinitionBuilder":
                    return this;
            }
            return null;
        }

        #endregion IPlugin
    }
}
