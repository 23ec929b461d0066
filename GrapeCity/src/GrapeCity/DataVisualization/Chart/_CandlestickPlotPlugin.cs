/*
 * Registers the Candlestick chart type as a plot plugin, building its plot definition from plot
 * options. A shared default instance is created once by the static constructor. Name, type and
 * priority are fixed in the constructor and have private setters, so they cannot change after
 * construction. Callers find capabilities through queryInterface by interface name.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    ///<include file='Doc/_CandlestickPlotPlugin.xml' path='doc/class[@name="_CandlestickPlotPlugin"]/*' />
    /// <exclude />
    public class _CandlestickPlotPlugin : IPlotDefinitionBuilder, IQueryInterface, IPlugin
    {
        ///<include file='Doc/_CandlestickPlotPlugin.xml' path='doc/member[@name="F:_CandlestickPlotPlugin._defaultPlugin"]/*' />
        public static readonly _CandlestickPlotPlugin _defaultPlugin;

        ///<include file='Doc/_CandlestickPlotPlugin.xml' path='doc/member[@name="M:_CandlestickPlotPlugin.#ctor"]/*' />
        public _CandlestickPlotPlugin()
        {
            PluginName = "Candlestick";
            PluginType = "Plot";
            priority = 0.0;
        }

        ///<include file='Doc/_CandlestickPlotPlugin.xml' path='doc/member[@name="M:_CandlestickPlotPlugin._buildPlotDefinition(GrapeCity.DataVisualization.Chart.IPlotListLayoutDefinition,GrapeCity.DataVisualization.Options.IPlotOption,GrapeCity.DataVisualization.Chart.IPlotDefinitionBuildContext)"]/*' />
        public IPlotDefinition _buildPlotDefinition(IPlotListLayoutDefinition layoutDefinition, IPlotOption option, IPlotDefinitionBuildContext context)
        {
            // Only options whose type is exactly "Candlestick" are handled; any other type returns
            // null.
            if (option.type == "Candlestick")
            {
                // The option's value encodings are overwritten in place with the stock encoding
                // derived from its encodings, before the definition reads the option.
                option.encodings.values = _StockValueEncodingOptionExtension._fromEncodingOption(option.encodings);
                // The data schema is looked up on the layout definition by the option's data.
                return new _CandlestickPlotDefinition(layoutDefinition, layoutDefinition._findDataSchema(option.data), option, null);
            }
            return null;
        }

        public string PluginName
        {
            get
            {
                return _pluginName;
            }
            private set
            {
                _pluginName = value;
            }
        }

        public string PluginType
        {
            get
            {
                return _pluginType;
            }
            private set
            {
                _pluginType = value;
            }
        }

        private string _pluginName;
        private string _pluginType;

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

        private double _priority;

        ///<include file='Doc/_CandlestickPlotPlugin.xml' path='doc/member[@name="M:_CandlestickPlotPlugin.__queryInterface(System.String)"]/*' />
        public IQueryInterface queryInterface(string name)
        {
            // The plugin answers only to "IPlotDefinitionBuilder" and "IPlugin", returning itself
            // for both and null for any other name.
            if (name == "IPlotDefinitionBuilder" || name == "IPlugin")
            {
                return this;
            }
            return null;
        }

        ///<exclude />
        static _CandlestickPlotPlugin()
        {
            _defaultPlugin = new _CandlestickPlotPlugin();
        }
    }
}
