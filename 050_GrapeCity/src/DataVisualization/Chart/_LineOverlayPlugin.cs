/*
 * Builds line annotation definitions for line, area, bar and scatter cartesian plots, and answers
 * interface queries as an overlay plugin. It accepts either a typed line overlay option or a
 * generic overlay option of type "Line" that carries JSON. Any other plot or option yields null.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _LineOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin
	{
		/// <summary>
		/// Shared instance; the builder keeps no state besides its fixed name, type and priority.
		/// </summary>
		public static readonly _LineOverlayPlugin _defaultPlugin = new _LineOverlayPlugin();

		private string _name;

		private string _type;

		private double _priority;

		public _LineOverlayPlugin()
		{
			name = "Overlay";
			type = "Overlay";
			priority = 0.0;
		}

		public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, IOption option, IConfigPluginOption pluginOption)
		{
			// Plots of any other kind get no line overlay, whatever the option.
			if (plotDefinition is _LineCartesianPlotDefinition || plotDefinition is _AreaCartesianPlotDefinition || plotDefinition is _BarCartesianPlotDefinition || plotDefinition is _ScatterCartesianPlotDefinition)
			{
				if (option is ILineOverlayOption)
				{
					ILineOverlayOption lineOverlayOption = (ILineOverlayOption)option;
					return new _LineAnnotationDefinition(plotDefinition, lineOverlayOption);
				}
				// Without a typed option, the generic option must be both an overlay option of
				// type "Line" and a JSON option; otherwise null is returned.
				if (!(option is IOverlayOption) || ((IOverlayOption)option).type != "Line" || !(option is IJsonOption))
				{
					return null;
				}
				// Re-reads the option's JSON as a line overlay option so both paths build the same
				// definition.
				return new _LineAnnotationDefinition(plotDefinition, new _LineOverlayOption(((IJsonOption)option).json, false));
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

		public IQueryInterface queryInterface(string name)
		{
			// Matches only these two names; any other query returns null.
			if (name == "IOverlayPlugin" || name == "IPlugin")
			{
				return this;
			}
			return null;
		}
	}
}
