/*
 * Builds the layout policy for Cartesian XY coordinate-system views and exposes itself as a plugin
 * through fixed name, type and priority values. A caller passes a view and an optional plugin
 * option. A layout object is returned only for matching views; any other view gets null. The
 * layout option comes from the plugin arguments, or is built from their raw JSON when they are not
 * already a layout option. One shared instance is created by the static constructor.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class BelrovanLineCartesianCoordinateSystemLayoutPlugin : ICoordinateSystemViewLayoutPolicyBuilder, IQueryInterface, IPlugin
	{
		/// <summary>
		/// Shared instance that is filled in once by the static constructor; the plugin keeps no
		/// per-view state, so this one object can serve every call.
		/// </summary>
		public static readonly BelrovanLineCartesianCoordinateSystemLayoutPlugin defaultPlugin;

		private string pluginName;

		private string pluginType;

		private double pluginPriority;

		/// <summary>
		/// Identity values are fixed here, and the private setters keep them from being changed
		/// outside this class.
		/// </summary>
		public BelrovanLineCartesianCoordinateSystemLayoutPlugin()
		{
			name = "BelrovanLineCartesian";
			type = "CoordinateSystemLayout";
			priority = 10.0;
		}

		public ICoordinateSystemViewLayoutPolicy _buildCoordinateSystemViewLayoutPolicy(ICoordinateSystemView view, GrapeCity.DataVisualization.Options.IConfigPluginOption option)
		{
			string definitionType = view._getDefinition()._type;
			// The view must implement both Cartesian interfaces; otherwise null is returned, just
			// as it is for an unknown definition type.
			if (!(view is ICartesianCoordinateSystemView) || !(view is IXyCartesianCoordinateSystemView))
			{
				return null;
			}
			switch (definitionType)
			{
			case "CartesianXy":
			{
				GrapeCity.DataVisualization.Options.IOption arguments = (option != null) ? option.arguments : null;
				// Arguments that are already a layout option are used as they are.
				if (arguments is GrapeCity.DataVisualization.Options.ICoordinateSystemLayoutOption)
				{
					GrapeCity.DataVisualization.Options.ICoordinateSystemLayoutOption layoutOption = (GrapeCity.DataVisualization.Options.ICoordinateSystemLayoutOption)arguments;
					return new _BelrovanLineCartesianCoordinateSystemLayout(layoutOption);
				}
				// Any other arguments have their raw JSON read and wrapped in a new layout option;
				// when there are no arguments, the JSON passed on is null.
				System.Nullable<System.Text.Json.JsonElement> pluginOption = (arguments != null) ? arguments.option() : default(System.Nullable<System.Text.Json.JsonElement>);
				GrapeCity.DataVisualization.Options.ICoordinateSystemLayoutOption defaultLayoutOption = new GrapeCity.DataVisualization.Options._CoordinateSystemLayoutOption(pluginOption, false);
				return new _BelrovanLineCartesianCoordinateSystemLayout(defaultLayoutOption);
			}
			default:
				return null;
			}
		}

		public string name
		{
			get
			{
				return pluginName;
			}
			private set
			{
				pluginName = value;
			}
		}

		public string type
		{
			get
			{
				return pluginType;
			}
			private set
			{
				pluginType = value;
			}
		}

		public double priority
		{
			get
			{
				return pluginPriority;
			}
			private set
			{
				pluginPriority = value;
			}
		}

		/// <summary>
		/// Returns this only for the two names listed; every other name, including null, falls to
		/// the default and gives null.
		/// </summary>
		public IQueryInterface queryInterface(string name)
		{
			switch (name)
			{
			case "IPlugin":
			case "ICoordinateSystemLayoutBuilder":
				return this;
			default:
				return null;
			}
		}

		static BelrovanLineCartesianCoordinateSystemLayoutPlugin()
		{
			defaultPlugin = new BelrovanLineCartesianCoordinateSystemLayoutPlugin();
		}
	}
}
