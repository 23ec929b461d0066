/*
 * Sankey plot configuration with node and flow sub-options, each read from JSON through
 * _OptionConverter with its concrete type name.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options;

public class _SankeyPlotConfigOption : _PlotConfigOption, ISankeyPlotConfigOption
{
	private ISankeyNodeOption _node = null;
	private ISankeyFlowOption _flow = new _SankeyFlowOption();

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
					// Assigning null to flow stores a new default instead, so flow is never null.
					if (value is null)
						value = new _SankeyFlowOption();
					_flow = value;
				}
			}
		}

	public _SankeyPlotConfigOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
	{
			// The base gets null, so the JSON is applied only here, after the field initializers
			// have set the flow default.
			if (option is not null)
				OptionSerializer.deserialize<_SankeyPlotConfigOption>(this, option);
		}

		public override IQueryInterface queryInterface(string name)
		{
			// Answers for its own interface name and passes every other name to the base lookup.
			return name switch
			{
				"ISankeyPlotConfigOption" => this,
				_ => base.queryInterface(name)
			};
		}

}
