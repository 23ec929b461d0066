/*
 * Supplies the layout policy for XY Cartesian coordinate system views. The builder method checks
 * the view, turns the plugin option's arguments into a layout option, and returns a new
 * _BelrovanLineCartesianCoordinateSystemLayout; any other view gets null. A shared instance is
 * created by the static constructor, and queryInterface lets callers find it by string name.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class BelrovanLineCartesianCoordinateSystemLayoutPlugin : ICoordinateSystemViewLayoutPolicyBuilder, IQueryInterface, IPlugin
	{
		/// <summary>
		/// Built once by the static constructor; apart from the fixed name, type and priority it
		/// holds no state.
		/// </summary>
		public static readonly BelrovanLineCartesianCoordinateSystemLayoutPlugin defaultPlugin;

		private string __GrapeCity_DataVisualization_Chart_BelrovanLineCartesianCoordinateSystemLayoutPlugin_name;
		private string __GrapeCity_DataVisualization_Chart_BelrovanLineCartesianCoordinateSystemLayoutPlugin_type;
		private double __GrapeCity_DataVisualization_Chart_BelrovanLineCartesianCoordinateSystemLayoutPlugin_priority;
		public BelrovanLineCartesianCoordinateSystemLayoutPlugin()
		{
			__GrapeCity_DataVisualization_Chart_BelrovanLineCartesianCoordinateSystemLayoutPlugin_name = "BelrovanLineCartesian";
			__GrapeCity_DataVisualization_Chart_BelrovanLineCartesianCoordinateSystemLayoutPlugin_type = "CoordinateSystemLayout";
			__GrapeCity_DataVisualization_Chart_BelrovanLineCartesianCoordinateSystemLayoutPlugin_priority = 10;
		}

		/// <summary>
		/// Each call builds a new layout object, so the option captured in it belongs to that
		/// call's view alone.
		/// </summary>
		public ICoordinateSystemViewLayoutPolicy _buildCoordinateSystemViewLayoutPolicy(ICoordinateSystemView view, GrapeCity.DataVisualization.Options.IConfigPluginOption option)
		{
			var definitionType = view._getDefinition()._type;
			// All three tests must pass: a view that implements both interfaces but has a
			// definition type other than "CartesianXy" gets null.
			if ((view is ICartesianCoordinateSystemView) && (view is IXyCartesianCoordinateSystemView) && definitionType == "CartesianXy")
			{
				var s = (option != null) ? option.arguments : null;
				// Arguments that are already a layout option are reused as they are; otherwise
				// their JSON, or null when option or its arguments are null, is wrapped in a new
				// _CoordinateSystemLayoutOption with false as the second argument.
				var option_ = (s is GrapeCity.DataVisualization.Options.ICoordinateSystemLayoutOption) ? (GrapeCity.DataVisualization.Options.ICoordinateSystemLayoutOption)s : new GrapeCity.DataVisualization.Options._CoordinateSystemLayoutOption((s != null) ? s.option() : (System.Text.Json.JsonElement?)null, false);
				return new _BelrovanLineCartesianCoordinateSystemLayout(option_);
			}

			return null;
		}

		public string PluginName
		{
			get
			{
				return this.__GrapeCity_DataVisualization_Chart_BelrovanLineCartesianCoordinateSystemLayoutPlugin_name;
			}

			private set
			{
				this.__GrapeCity_DataVisualization_Chart_BelrovanLineCartesianCoordinateSystemLayoutPlugin_name = value;
			}

		}

		public string PluginType
		{
			get
			{
				return this.__GrapeCity_DataVisualization_Chart_BelrovanLineCartesianCoordinateSystemLayoutPlugin_type;
			}

			private set
			{
				this.__GrapeCity_DataVisualization_Chart_BelrovanLineCartesianCoordinateSystemLayoutPlugin_type = value;
			}

		}

		public double priority
		{
			get
			{
				return this.__GrapeCity_DataVisualization_Chart_BelrovanLineCartesianCoordinateSystemLayoutPlugin_priority;
			}

			private set
			{
				this.__GrapeCity_DataVisualization_Chart_BelrovanLineCartesianCoordinateSystemLayoutPlugin_priority = value;
			}

		}

		public IQueryInterface queryInterface(string name)
		{
			// Only these two names return this instance; any other name returns null.
			if (name == "IPlugin" || (name == "ICoordinateSystemLayoutBuilder") || name == "IPlugin" || (name == "ICoordinateSystemLayoutBuilder"))
			{
				return this;
			} else
			{
			}

			return null;
		}

		static BelrovanLineCartesianCoordinateSystemLayoutPlugin()
		{
			defaultPlugin = new BelrovanLineCartesianCoordinateSystemLayoutPlugin();
		}
	}
}
