/*
 * Supplies a plot color policy builder that, for plots using Cartesian axis mode, reads the plugin
 * arguments as piecewise color options and builds a _PiecewiseXyCartesianPlotColorPolicy from
 * their ranges and out-of-range color. Any other plot, or options without a usable out-of-range
 * color, gets null. queryInterface exposes the same instance as a builder and as a plugin.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using global::System.Diagnostics;
	using global::System.Linq;
	using global::GrapeCity.DataVisualization.TypeScript;
	using global::GrapeCity.DataVisualization.Options;
	using global::System.Diagnostics.CodeAnalysis;
		
	public class PiecewiseXyCartesianPlotColorPolicyPlugin : IPlotColorPolicyBuilder, IQueryInterface, IPlugin
	{
		public static readonly PiecewiseXyCartesianPlotColorPolicyPlugin defaultPlugin = new PiecewiseXyCartesianPlotColorPolicyPlugin();
	
		public PiecewiseXyCartesianPlotColorPolicyPlugin()
		{
			name = "Piecewise";
			type = "PlotColorPolicy";
			priority = 0;
		}

		public string name { get; private set; }

		public string type { get; private set; }

		public double priority { get; private set; }

		public IPlotColorPolicy _buildPlotColorPolicy(IPlotView plotView, IConfigPluginOption pluginOption)
		{
			// Only plots whose axis mode is Cartesian get a piecewise policy; any other mode yields
			// null.
			if (plotView is ICartesianPlotView cartesianPlotView && cartesianPlotView._getCartesianPlotDefinition()._getAxisMode() == AxisMode.Cartesian)
			{
				var pluginArguments = pluginOption?.arguments;
				// Arguments that are not already piecewise options are wrapped from their raw
				// option(), which is null when pluginOption or its arguments are null.
				var piecewiseOption = pluginArguments as IPiecewisePlotColorOption ?? new _PiecewisePlotColorOption(pluginArguments?.option(), false);
				// Without an out-of-range color there is no fallback for uncovered values, so no
				// policy is built.
				if (piecewiseOption.outOfRangeColor == null)
					return null;
				var outOfRangeColor = _OptionUtility._colorFromOption(piecewiseOption.outOfRangeColor);
				// A color option that fails to convert falls through to the final null.
				if (outOfRangeColor != null)
					return new _PiecewiseXyCartesianPlotColorPolicy(piecewiseOption.ranges, outOfRangeColor);
			}
			return null;
		}

		public IQueryInterface queryInterface(string name)
		{
			// Only these two names are answered; every other name yields null.
			if (name == "IPlotColorPolicyBuilder")
				return this;
			if (name == "IPlugin")
				return this;
			return null;
		}
	}
}
