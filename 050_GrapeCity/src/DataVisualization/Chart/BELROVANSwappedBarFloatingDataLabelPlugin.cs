/*
 * Builds floating data-label definitions for bar plots drawn with swapped axes in any axis mode
 * other than Radial or Polygonal, and presents itself as a plugin with a fixed name, type and
 * priority. _buildDataLabelDefinition runs a chain of early-return checks and yields null as soon
 * as one fails, so callers read null as "this plugin does not apply". When every check passes, it
 * converts the plugin arguments into the option type and hands the plot and that option to the
 * label definition class. One shared instance is created in the static constructor.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class BELROVANSwappedBarFloatingDataLabelPlugin : IDataLabelDefinitionBuilder, IQueryInterface, IPlugin
	{
		private string _name;
		private string _type;
		private double _priority;

		public static readonly BELROVANSwappedBarFloatingDataLabelPlugin defaultPlugin;

		public BELROVANSwappedBarFloatingDataLabelPlugin()
		{
			name = "BELROVANSwappedBarFloatingLabels";
			type = "DataLabelPlugin";
			priority = 10.0;
		}

		/// <summary>
		/// True for Radial or Polygonal axis modes, the two modes in which the builder declines to
		/// produce labels.
		/// </summary>
		private bool _isRadialOrPolygonal(IPlotDefinition plotDefinition)
		{
			if (plotDefinition._plotConfigOption.axisMode == AxisMode.Radial)
			{
				return true;
			}
			return plotDefinition._plotConfigOption.axisMode == AxisMode.Polygonal;
		}

		public IDataLabelDefinition _buildDataLabelDefinition(IPlotDefinition plotDefinition, IPlotConfigTextOption option, IConfigPluginOption pluginOption)
		{
			IOption options;
			IGCESSwappedBarFloatingDataLabelOption barDataLabelSettings;

			if (option.scope != "DataPoint")
			{
				return null;
			}
			if (pluginOption == null)
			{
				return null;
			}
			if (plotDefinition._getType() != "Bar")
			{
				return null;
			}
			if (!plotDefinition._plotConfigOption.swapAxes)
			{
				return null;
			}
			if (_isRadialOrPolygonal(plotDefinition))
			{
				return null;
			}
			options = pluginOption.arguments;
			// Arguments that already have the option type are used as they are. Anything else is
			// wrapped in a new option built from its option() result, which is null when the
			// arguments themselves are null.
			if (options is IGCESSwappedBarFloatingDataLabelOption)
			{
				barDataLabelSettings = (IGCESSwappedBarFloatingDataLabelOption)options;
			}
			else
			{
				barDataLabelSettings = new _BELROVANSwappedBarFloatingDataLabelOption(options?.option(), false);
			}
			// Scope is checked a second time on the converted arguments, so both the text option
			// and the plugin arguments must say DataPoint.
			if (barDataLabelSettings.scope != "DataPoint")
			{
				return null;
			}
			return new _BelrovanSwappedBarFloatingDataLabelDefinition(plotDefinition, barDataLabelSettings);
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
		/// Only these two interface names resolve to this object; any other name gives null.
		/// </summary>
		public IQueryInterface queryInterface(string name)
		{
			if (name == "IDataLabelDefinitionBuilder" || name == "IPlugin")
			{
				return this;
			}
			return null;
		}

		static BELROVANSwappedBarFloatingDataLabelPlugin()
		{
			defaultPlugin = new BELROVANSwappedBarFloatingDataLabelPlugin();
		}
	}
}
