/*
 * Registers candlestick plot support as a plugin named Candlestick, of type Plot, with priority 0,
 * and exposes a shared default instance. For options whose type is Candlestick,
 * _buildPlotDefinition first rewrites encodings.values through the stock value encoding extension.
 * It then builds a _CandlestickPlotDefinition against the data schema found for option.data. Any
 * other type yields null.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Toolkit;
using GrapeCity.DataVisualization.Internal;
using GrapeCity.DataVisualization.TableSchema;

namespace GrapeCity.DataVisualization.Chart
{
	public class _CandlestickPlotPlugin : IPlotDefinitionBuilder, IQueryInterface, IPlugin
	{
		public static readonly _CandlestickPlotPlugin _defaultPlugin = new _CandlestickPlotPlugin();
		private string _name;
		private string _type;
		private double _priority;
		public _CandlestickPlotPlugin()
		{
			name = "Candlestick";
			type = "Plot";
			priority = 0;
		}

		public IPlotDefinition _buildPlotDefinition(IPlotListLayoutDefinition layoutDefinition, IPlotOption option, IPlotDefinitionBuildContext context)
		{
			if (option.type == "Candlestick")
			{
				option.encodings.values = _StockValueEncodingOptionExtension._fromEncodingOption(option.encodings);
				return new _CandlestickPlotDefinition(layoutDefinition, layoutDefinition._findDataSchema(option.data), option, null);
			}
			return null;
		}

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
		/// Only the IPlugin and IPlotDefinitionBuilder names resolve to this instance; any other
		/// name returns null.
		/// </summary>
		public IQueryInterface queryInterface(string name)
		{
			switch (name)
			{
				case "IPlugin":
				case "IPlotDefinitionBuilder":
					return this;
			}
			return null;
		}
	}
}
