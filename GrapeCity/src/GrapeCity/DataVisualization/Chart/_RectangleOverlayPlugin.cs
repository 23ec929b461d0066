/*
 * Builds rectangle overlay definitions for bar, line, scatter and area cartesian plots. A shared
 * default instance is exposed, and callers reach it through queryInterface. The builder accepts
 * either a typed rectangle option or a generic overlay option whose type is "Rectangle" and which
 * carries JSON. It returns null in every other case.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _RectangleOverlayPlugin : IOverlayDefinitionBuilder, IQueryInterface, IPlugin
	{
		public static readonly _RectangleOverlayPlugin _defaultPlugin = new _RectangleOverlayPlugin();
		private string pluginName;
		private string pluginType;
		private double pluginPriority;

		/// <summary>
		/// Name, type and priority are fixed at construction because their setters are private.
		/// </summary>
		public _RectangleOverlayPlugin()
		{
			this.PluginName = "Overlay";
			this.PluginType = "Overlay";
			this.priority = 0;
		}

		public IOverlayDefinition _buildOverlayDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.IOption option, GrapeCity.DataVisualization.Options.IConfigPluginOption pluginOption)
		{
			// Any other plot definition falls through to the null return without looking at the
			// option.
			switch (plotDefinition)
			{
				case _BarCartesianPlotDefinition _:
				case _LineCartesianPlotDefinition _:
				case _ScatterCartesianPlotDefinition _:
				case _AreaCartesianPlotDefinition _:
					{
						// A typed rectangle option takes precedence and is passed through as is.
						if (option is GrapeCity.DataVisualization.Options.IRectangleOverlayOption)
						{
							GrapeCity.DataVisualization.Options.IRectangleOverlayOption x = option as GrapeCity.DataVisualization.Options.IRectangleOverlayOption;
							return new _RectangleAnnotationDefinition(plotDefinition, x);
						}

						// A generic overlay option is used only when its type is exactly
						// "Rectangle" and it also exposes JSON. The JSON is wrapped in a new
						// rectangle option; otherwise the method breaks out and returns null.
						if (option is GrapeCity.DataVisualization.Options.IOverlayOption)
						{
							if ((option as GrapeCity.DataVisualization.Options.IOverlayOption).type == "Rectangle")
							{
								if (option is GrapeCity.DataVisualization.Options.IJsonOption)
								{
									return new _RectangleAnnotationDefinition(plotDefinition, new GrapeCity.DataVisualization.Options._RectangleOverlayOption((option as GrapeCity.DataVisualization.Options.IJsonOption).json, false));
								}
							}
						}

						break;
					}
			}

			return null;
		}

		public string PluginName
		{
			get
			{
				return this.pluginName;
			}

			private set
			{
				this.pluginName = value;
			}
		}

		public string PluginType
		{
			get
			{
				return this.pluginType;
			}

			private set
			{
				this.pluginType = value;
			}
		}

		public double priority
		{
			get
			{
				return this.pluginPriority;
			}

			private set
			{
				this.pluginPriority = value;
			}
		}

		public IQueryInterface queryInterface(string name)
		{
			// Matching is exact and case-sensitive, so for example "IOverlayPlugin" returns this
			// instance while "ioverlayplugin" returns null.
			if (name == "IOverlayPlugin" || name == "IPlugin")
			{
				return this;
			}

			return null;
		}
	}
}
