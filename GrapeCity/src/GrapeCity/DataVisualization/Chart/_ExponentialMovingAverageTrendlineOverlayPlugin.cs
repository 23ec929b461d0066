/*
 * Produces a trendline overlay definition for bar, line, scatter or area cartesian plots when the
 * option describes an exponential moving average trendline, and returns null otherwise. A typed
 * option is used directly. A generic overlay option whose type string matches is converted from
 * its JSON into a typed option first.
 */
using System.Data.Common;

using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _ExponentialMovingAverageTrendlineOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin
	{
		public static readonly _ExponentialMovingAverageTrendlineOverlayPlugin _defaultPlugin = new _ExponentialMovingAverageTrendlineOverlayPlugin();

		public _ExponentialMovingAverageTrendlineOverlayPlugin()
		{
			PluginName = "Overlay";
			PluginType = "Overlay";
			priority = 0;
		}

		public IOverlayDefinition _buildOverlayDefinition(
			IPlotDefinition plotDefinition,
			IOption option,
			IConfigPluginOption pluginOption)
		{
			// Unsupported plot kinds return null regardless of the option.
			if (!(plotDefinition is _BarCartesianPlotDefinition || plotDefinition is _LineCartesianPlotDefinition || plotDefinition is _ScatterCartesianPlotDefinition || plotDefinition is _AreaCartesianPlotDefinition))
			{
				return null;
			}

			if (option is IExponentialMovingAverageTrendlineOverlayOption)
			{
				IExponentialMovingAverageTrendlineOverlayOption _option = (IExponentialMovingAverageTrendlineOverlayOption)option;
				return new _TrendlineDefinition(plotDefinition, _option);
			}
			else if (option is IOverlayOption && ((IOverlayOption)option).type == "ExponentialMovingAverageTrendline" && option is IJsonOption)
			{
				// All three checks must hold: overlay option, exact type string, and JSON payload;
				// otherwise execution reaches the final null.
				return new _TrendlineDefinition(plotDefinition, new _ExponentialMovingAverageTrendlineOverlayOption(((IJsonOption)option).json, false));
			}

			return null;
		}

		public string PluginName { get; private set; }

		public string PluginType { get; private set; }

		public double priority { get; private set; }

		public IQueryInterface queryInterface(string name)
		{
			switch (name)
			{
				case "IPlugin":
				case "IOverlayPlugin":
					// Both recognised interface names return this plugin itself; any other name
					// gives null.
					return this;
				default:
					return null;
			}
		}
	}
}
