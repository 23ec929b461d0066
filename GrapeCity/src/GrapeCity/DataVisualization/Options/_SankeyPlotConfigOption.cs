/*
 * Holds the Sankey plot settings, a node option and a flow option, on top of the general plot
 * config. The constructor sets the defaults first and then deserializes any given JSON onto this
 * instance, so values in the JSON replace those defaults. The constructor and the setter both keep
 * the flow option non-null, while the node option may be null.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _SankeyPlotConfigOption : _PlotConfigOption, ISankeyPlotConfigOption
    {
        private ISankeyNodeOption _node;
        private ISankeyFlowOption _flow;
        [JsonConverter(typeof(_OptionConverter), false, "_SankeyNodeOption")]
        public ISankeyNodeOption node
        {
            get
            {
                return _node;
            }
            set
            {
                if (_node != value)
                {
                    _node = value;
                }
            }
        }
        [JsonConverter(typeof(_OptionConverter), false, "_SankeyFlowOption")]
        public ISankeyFlowOption flow
        {
            get
            {
                return _flow;
            }
            set
            {
                if (_flow != value)
                {
                    if (value == null)
                    {
                        // Assigning null installs a fresh default flow option instead, so code
                        // reading flow does not need a null check.
                        value = new _SankeyFlowOption(null, false);
                    }
                    _flow = value;
                }
            }
        }
        public _SankeyPlotConfigOption(
                JsonElement? option = null,
                bool strictMode = false
            ) : base(null, strictMode)
        {
            _node = null;
            _flow = new _SankeyFlowOption(null, false);
            if (option.HasValue)
            {
                OptionSerializer.deserialize(this, option, null);
            }
        }
        public override IQueryInterface queryInterface(string name)
        {
            // The lookup uses the exact interface name, and any other name falls through to the
            // base plot config.
            if (name == "ISankeyPlotConfigOption")
            {
                return this;
            }
            return base.queryInterface(name);
        }
    }
}
