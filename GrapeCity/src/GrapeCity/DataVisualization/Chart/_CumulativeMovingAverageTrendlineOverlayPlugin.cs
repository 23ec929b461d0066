/*
 * Produces a trendline overlay definition for bar, line, scatter or area cartesian plots when the
 * option describes a cumulative moving average trendline, and returns null otherwise. A typed
 * option goes straight into the definition. A generic overlay option with the matching type string
 * is first wrapped in a typed option built from its JSON.
 */
using System.Data.Common;

using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _CumulativeMovingAverageTrendlineOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin
	{
		public static readonly _CumulativeMovingAverageTrendlineOverlayPlugin _defaultPlugin = new _CumulativeMovingAverageTrendlineOverlayPlugin();

		public _CumulativeMovingAverageTrendlineOverlayPlugin()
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
			// Every other plot kind yields null before the option is examined.
			if (!(plotDefinition is _BarCartesianPlotDefinition || plotDefinition is _LineCartesianPlotDefinition || plotDefinition is _ScatterCartesianPlotDefinition || plotDefinition is _AreaCartesianPlotDefinition))
			{
				return null;
			}

			if (option is ICumulativeMovingAverageTrendlineOverlayOption)
			{
				ICumulativeMovingAverageTrendlineOverlayOption _option = (ICumulativeMovingAverageTrendlineOverlayOption)option;
				return new _TrendlineDefinition(plotDefinition, _option);
			}
			else if (option is IOverlayOption && ((IOverlayOption)option).type == "CumulativeMovingAverageTrendline" && option is IJsonOption)
			{
				// Reached only when the option is an overlay option whose type string matches and
				// that also carries JSON; a match without JSON falls through to null.
				return new _TrendlineDefinition(plotDefinition, new _CumulativeMovingAverageTrendlineOverlayOption(((IJsonOption)option).json, false));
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
					// Both names resolve to this same instance; any other name yields null.
					return this;
				default:
					return null;
			}
		}
	}
}
