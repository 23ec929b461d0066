/*
 * Builds overlay definitions for charts through plugins. A weighted moving average trendline
 * plugin accepts bar, line, scatter and area cartesian plots and makes a trendline definition from
 * either a typed option or a JSON overlay option tagged "WeightedMovingAverageTrendline". A lazily
 * created shared collection holds the waterfall overlay builders, seeded with one default builder,
 * and its _waterfall method asks each builder in turn, returning the first non-null definition.
 * The default waterfall builder yields a connector-line definition only for waterfall plots whose
 * bar settings switch connector lines on. Callers find each plugin's roles by name through
 * queryInterface.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using static System.Math;
namespace GrapeCity.DataVisualization.Chart
{
    public class _WeightedMovingAverageTrendlineOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin
    {
        public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.IOption option, GrapeCity.DataVisualization.Options.IConfigPluginOption pluginOption)
        {
            // Only these four cartesian plot kinds get a trendline; any other plot falls through
            // to null.
            if ((plotDefinition is _BarCartesianPlotDefinition) ||
                (plotDefinition is _LineCartesianPlotDefinition) ||
                (plotDefinition is _ScatterCartesianPlotDefinition) ||
                (plotDefinition is _AreaCartesianPlotDefinition))
            {
                // A typed option is used as it is; otherwise an overlay option whose type string
                // matches and which carries JSON is turned into a new typed option built from that
                // JSON, with false as the second argument.
                if (option is GrapeCity.DataVisualization.Options.IWeightedMovingAverageTrendlineOverlayOption trendlineOption)
                {
                    return new _TrendlineDefinition(plotDefinition, trendlineOption);
                }
                else if (option is GrapeCity.DataVisualization.Options.IOverlayOption overlayOption && overlayOption.type == "WeightedMovingAverageTrendline" && option is GrapeCity.DataVisualization.Options.IJsonOption jsonOption)
                {
                    return new _TrendlineDefinition(plotDefinition, new GrapeCity.DataVisualization.Options._WeightedMovingAverageTrendlineOverlayOption(jsonOption.json, false));
                }
            }
            // Null tells the caller that this plugin does not apply to the given plot or option.
            return null;
        }
        public _WeightedMovingAverageTrendlineOverlayPlugin()
        {
            // Name and type are both "Overlay" and priority is 0; the setters are private, so
            // these values are fixed after construction.
            name = "Overlay";
            type = "Overlay";
            priority = 0;
        }
        /// <summary>
        /// Shared instance for callers that do not need their own plugin object.
        /// </summary>
        public static readonly _WeightedMovingAverageTrendlineOverlayPlugin _defaultPlugin = new _WeightedMovingAverageTrendlineOverlayPlugin();
        private string _name;
        public string name
        {
            get
            {
                return _name;
            }
            private set
            {
                _name = value;
            }
        }
        private string _type;
        public string type
        {
            get
            {
                return _type;
            }
            private set
            {
                _type = value;
            }
        }
        private double _priority;
        public double priority
        {
            get
            {
                return _priority;
            }
            private set
            {
                _priority = value;
            }
        }
        /// <summary>
        /// Answers "IPlugin" and "IOverlayPlugin" with this object; any other interface name gets
        /// null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPlugin":
                case "IOverlayPlugin":
                    return this;
                default:
                    break;
            }
            return null;
        }
    }
}
namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInWaterfallOverlayDefinitionBuilderCollection : _BuildInObjectCollection<IWaterfallOverlayDefinitionBuilder>
    {
        private static _BuildInWaterfallOverlayDefinitionBuilderCollection _instance;
        public const string _pluginType = "Waterfall";
        /// <summary>
        /// Synchronized runs the null check and the creation under one lock, so concurrent first
        /// calls still create a single shared instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInWaterfallOverlayDefinitionBuilderCollection _builders()
        {
            if (_instance == null)
            {
                _instance = new _BuildInWaterfallOverlayDefinitionBuilderCollection(new List<IWaterfallOverlayDefinitionBuilder>()
                {
                    new _DefaultWaterfallOverlayDefinitionBuilder(),
                }, _pluginType);
            }
            return _instance;
        }
        public _BuildInWaterfallOverlayDefinitionBuilderCollection(List<IWaterfallOverlayDefinitionBuilder> objects, string type) : base(objects, type)
        {

        }

        /// <summary>
        /// Plugins that do not implement the waterfall builder interface map to null.
        /// </summary>
        protected override IWaterfallOverlayDefinitionBuilder _convert(IPlugin plugin)
        {
            if (plugin is IWaterfallOverlayDefinitionBuilder)
            {
                return plugin as IWaterfallOverlayDefinitionBuilder;
            }
            return null;
        }

        /// <summary>
        /// Builders are tried in the order _objects yields them, so the first one returning a
        /// definition wins; if none does, the result is null.
        /// </summary>
        public IOverlayDefinition _waterfall(IPlotDefinition plotDefinition, List<GrapeCity.DataVisualization.Options.IConfigPluginOption> pluginOptions, PluginCollection pluginCollection)
        {
            IOverlayDefinition tempDefinition = null;
            foreach (var objectInfo in this._objects(pluginOptions, pluginCollection))
            {
                tempDefinition = objectInfo.item._buildWaterfallOverlayDefinition(plotDefinition);
                if (tempDefinition != null)
                {
                    return tempDefinition;
                }
            }
            return null;
        }
    }
}
namespace GrapeCity.DataVisualization.Chart
{
    public class _DefaultWaterfallOverlayDefinitionBuilder : IWaterfallOverlayDefinitionBuilder, IQueryInterface
    {
        public virtual IOverlayDefinition _buildWaterfallOverlayDefinition(IPlotDefinition plotDefinition)
        {
            // Both checks must pass: a waterfall plot with connectorLines set to false gets no
            // overlay.
            if (plotDefinition is IWaterfallPlotDefinition && plotDefinition._plotConfigOption.bar.connectorLines)
            {
                return new _WaterfallConnectLineDefinition(plotDefinition, plotDefinition._plotConfigOption.bar.connectorLineStyle);
            }
            return null;
        }

        /// <summary>
        /// Only "IWaterfallOverlayDefinitionBuilder" returns this object; the method is virtual, so
        /// subclasses can answer further names.
        /// </summary>
        public virtual IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IWaterfallOverlayDefinitionBuilder":
                    return this;
                default:
                    break;
            }
            return null;
        }
    }
}
