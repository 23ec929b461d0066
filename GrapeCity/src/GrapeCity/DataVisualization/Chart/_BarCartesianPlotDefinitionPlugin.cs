/*
 * Supplies the pieces that bar charts are built from. A plugin turns a plot option of type "Bar"
 * into a bar cartesian plot definition, and a legend builder gives each legend entry a bar symbol.
 * A width policy clamps a requested bar width into the range 0 to 1. A cluster key builder
 * composes string keys from the plot name, the value definition and optional mirror and detail
 * parts. Lazily created shared collections return these builders from plugin options, and the bar
 * width policy falls back to the built-in one when no plugin supplies a policy.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization.TypeScript;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Builds bar-shaped legend symbols; the showSymbols and useSymbolStyle flags are only handed
    /// to the base constructor.
    /// </summary>
    public class _BarCartesianLegendSymbolViewBuilder : _LegendSymbolViewBuilder
    {
        public _BarCartesianLegendSymbolViewBuilder(bool showSymbols = false, bool useSymbolStyle = true) : base(showSymbols, useSymbolStyle)
        {
        }

        /// <summary>
        /// Creates a new symbol on every call and binds it to the given plot definition, so symbols
        /// are never shared between definitions.
        /// </summary>
        public override ILegendSymbolView _buildLegendSymbolView(IPlotDefinition plotDefinition)
        {
            var result = new _CartesianBarLegendSymbol();
            result._setPlotDefinition(plotDefinition);

            return result;
        }
    }

    /// <summary>
    /// Plot plugin that registers under the name "Bar" and the type "Plot" with priority 0, set
    /// once in the constructor because the setters are private.
    /// </summary>
    public class _BarCartesianPlotDefinitionPlugin : IPlotDefinitionBuilder, IPlugin
    {
        private string _name;
        private string _type;
        private double _priority;

        public _BarCartesianPlotDefinitionPlugin()
        {
            this.PluginName = "Bar";
            this.PluginType = "Plot";
            this.priority = 0;
        }

        public IPlotDefinition _buildPlotDefinition(IPlotListLayoutDefinition layoutDefinition, IPlotOption option, IPlotDefinitionBuildContext context)
        {
            // The match is an exact, case-sensitive string comparison, so any other type, such as
            // "bar", gets null from this builder.
            if (option.type == "Bar")
            {
                // The data schema is found through the layout using the option's data reference;
                // the last two constructor arguments are passed as null.
                return new _BarCartesianPlotDefinition(layoutDefinition, layoutDefinition._findDataSchema(option.data), option, null, null);
            }

            return null;
        }

        public string PluginName
        {
            get
            {
                return this._name;
            }
            private set
            {
                this._name = value;
            }
        }

        public string PluginType
        {
            get
            {
                return this._type;
            }
            private set
            {
                this._type = value;
            }
        }

        public double priority
        {
            get
            {
                return this._priority;
            }
            private set
            {
                this._priority = value;
            }
        }

        /// <summary>
        /// Answers for both "IPlugin" and "IPlotDefinitionBuilder" with this same object; any other
        /// name, null included, falls to default and gets null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IPlugin":
                case "IPlotDefinitionBuilder":
                    return this;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Shared instance, so callers need not create their own plugin.
        /// </summary>
        public static readonly _BarCartesianPlotDefinitionPlugin _defaultPlugin = new _BarCartesianPlotDefinitionPlugin();
    }

    public class _BuildInBarWidthOptionPolicy : IBarWidthOptionPolicy
    {
        public static readonly _BuildInBarWidthOptionPolicy _policy = new _BuildInBarWidthOptionPolicy();

        /// <summary>
        /// Missing or NaN widths give 0.7; otherwise the value is clamped, so 1.4 becomes 1.0, -0.2
        /// becomes 0.0 and 0.5 stays 0.5.
        /// </summary>
        public double buildBarWidthOption(IPlotModel plot, double? barWidth)
        {
            double start = 0.0;
            double end = 1.0;

            if (!barWidth.HasValue || Functions.isNaN(barWidth))
            {
                return 0.7;
            }

            if (barWidth > end)
            {
                barWidth = end;
            }

            if (barWidth < start)
            {
                barWidth = start;
            }

            return (double)barWidth;
        }
    }

    public class _DefaultClusterKeyBuilder : IClusterKeyBuilder
    {
        public string _buildClusterKey(IBarCartesianPlotView plot, ICartesianSeriesDataModel dataSeries, AxisMode axisMode)
        {
            string clusterKey;
            double valueDefinitionIndex;

            // The position of this series' value definition within the plot's value definitions
            // tells apart series that share an identifier.
            valueDefinitionIndex = plot._getCartesianPlotDefinition()._valueDefinitions().indexOf(dataSeries._valueDefinition());

            // For a plot named "Sales", identifier "amount" and index 1, the key starts as
            // "Sales_amount_1".
            clusterKey = plot._getDefinition()._plotOption.name + "_" + dataSeries._valueDefinition()._getIdentifier() + "_" + valueDefinitionIndex.ToString();

            ICartesianGroupDataModel group;
            group = dataSeries._group();

            if (group is ICartesianMirrorGroupDataModel)
            {
                ICartesianMirrorGroupDataModel mirrorGroup;

                mirrorGroup = group as ICartesianMirrorGroupDataModel;

                // The mirror suffix is added only when the axis mode is not Cartesian and the plot
                // swaps its axes; a null mirror key is written as the text "null".
                if (axisMode != AxisMode.Cartesian && plot._swapAxes())
                {
                    string groupMirrorKey;

                    if (mirrorGroup._mirrorDimension()._key() != null)
                    {
                        groupMirrorKey = mirrorGroup._mirrorDimension()._key().toString();
                    }
                    else
                    {
                        groupMirrorKey = "null";
                    }

                    clusterKey = clusterKey + "_" + groupMirrorKey;
                }
            }

            // A detail suffix is added only when the detail value's definition implements
            // IClusterGroupDetailEncodingDefintion.
            if (dataSeries._detailValue() != null)
            {
                var groupDetailEncodingDefinition = dataSeries._detailValue()._definition() as IClusterGroupDetailEncodingDefintion;

                if (groupDetailEncodingDefinition != null)
                {
                    string detailKey;

                    if (dataSeries._detail() != null)
                    {
                        detailKey = dataSeries._detail().toString();
                    }
                    else
                    {
                        detailKey = "null";
                    }

                    // The type from Functions.TypeOf goes before the text, so details with the
                    // same text get different keys when TypeOf reports different types; a missing
                    // detail is written as "null".
                    clusterKey = clusterKey + "_" + Functions.TypeOf(dataSeries._detail()) + "_" + detailKey;
                }
            }

            return clusterKey;
        }

        /// <summary>
        /// Answers only for "IClusterKeyBuilder".
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IClusterKeyBuilder":
                    return this;
            }

            return null;
        }
    }

    public class _BuildInClusterKeyBuilderCollection : _BuildInObjectCollection<IClusterKeyBuilder>
    {
        public const string _pluginType = "ClusterKeyBuilder";
        private static _BuildInClusterKeyBuilderCollection _instance = null;
        /// <summary>
        /// Synchronized makes this static method lock on the type, so concurrent first calls create
        /// one instance; the default collection holds just one _DefaultClusterKeyBuilder.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInClusterKeyBuilderCollection _defaultBuildInClusterKeyBuilders()
        {
            if (_instance == null)
            {
                var buildInClusterKeyBuilder = new _DefaultClusterKeyBuilder();
                _instance = new _BuildInClusterKeyBuilderCollection(new List<IClusterKeyBuilder>() { buildInClusterKeyBuilder }, _pluginType);
            }
            return _instance;
        }

        public _BuildInClusterKeyBuilderCollection(List<IClusterKeyBuilder> objects, string type) : base(objects, type)
        {
        }

        /// <summary>
        /// Accepts a plugin only if it implements IClusterKeyBuilder; any other plugin becomes
        /// null.
        /// </summary>
        protected override IClusterKeyBuilder _convert(IPlugin plugin)
        {
            if (plugin is IClusterKeyBuilder)
            {
                return plugin as IClusterKeyBuilder;
            }

            return null;
        }

        public List<IClusterKeyBuilder> _clusterKeyBuilders(List<IConfigPluginOption> pluginOptions = null, PluginCollection pluginCollection = null)
        {
            // Takes the builder item out of each entry that _objects returns, in the order it
            // returns them.
            return _objects(pluginOptions, pluginCollection).map(info => info.item);
        }
    }

    public class _BuildInBarWidthOptionPolicyBuilderCollection : _BuildInObjectCollection<IBarWidthOptionPolicyBuilder>
    {
        public const string _pluginType = "BarWidthOptionPolicy";
        private static _BuildInBarWidthOptionPolicyBuilderCollection _instance = null;

        /// <summary>
        /// Created under the same type lock as the cluster key collection, but it starts with no
        /// built-in builders, so the width policy below falls back to the built-in one unless a
        /// plugin supplies a policy.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInBarWidthOptionPolicyBuilderCollection _defaultBuildInBarWidthOptionPolicyBuilders()
        {
            if (_instance == null)
            {
                _instance = new _BuildInBarWidthOptionPolicyBuilderCollection(new List<IBarWidthOptionPolicyBuilder>(), _pluginType);
            }
            return _instance;
        }

        public _BuildInBarWidthOptionPolicyBuilderCollection(List<IBarWidthOptionPolicyBuilder> objects, string type) : base(objects, type)
        {
        }

        /// <summary>
        /// Accepts a plugin only if it implements IBarWidthOptionPolicyBuilder; any other plugin
        /// becomes null.
        /// </summary>
        protected override IBarWidthOptionPolicyBuilder _convert(IPlugin plugin)
        {
            if (plugin is IBarWidthOptionPolicyBuilder)
            {
                return plugin as IBarWidthOptionPolicyBuilder;
            }

            return null;
        }
        
        public IBarWidthOptionPolicy _barWidthOptionPolicy(List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection = null)
        {
            // The first builder that returns a non-null policy wins, so the order of the entries
            // matters; builders that return null are passed over.
            foreach (var obj in _objects(pluginOptions, pluginCollection))
            {
                var policy = obj.item.buildBarWidthOptionPolicy();
                if (policy != null)
                {
                    return policy;
                }
            }

            // The built-in clamping policy is used when the entries give no policy.
            return _BuildInBarWidthOptionPolicy._policy;
        }
    }

    public class _BuildInPointViewLayoutBuilderCollection : _BuildInViewLayoutBuilderCollection
    {
        public _BuildInPointViewLayoutBuilderCollection(List<IViewLayoutBuilder> objects, string type) : base(objects, type)
        {
        }

        /// <summary>
        /// Lazily creates the shared collection under the type lock, holding the rectangle layout
        /// first and then the donut layout, registered under the base class's _pluginType.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInPointViewLayoutBuilderCollection _defaultBuildInPointViewLayoutBuilders()
        {
            if (_instance == null)
            {
                var buildInBarRectangleDataPointViewLayout = new _DefaultBarRectangleDataPointViewLayout();
                var buildInBarDonutDataPointViewLayout = new _DefaultBarDonutDataPointViewLayout();
                _instance = new _BuildInPointViewLayoutBuilderCollection(new List<IViewLayoutBuilder>() { buildInBarRectangleDataPointViewLayout, buildInBarDonutDataPointViewLayout }, _pluginType);
            }
            return _instance;
        }

        private static _BuildInPointViewLayoutBuilderCollection _instance = null;
    }
}
