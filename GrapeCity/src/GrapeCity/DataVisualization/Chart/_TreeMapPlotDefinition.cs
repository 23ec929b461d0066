/*
 * Two plugins for a chart plugin system: one decides which sunburst points are visible, and the
 * other builds tree map plot definitions. Each sets its name, type and priority once in its
 * constructor. Each answers queryInterface with itself for "IPlugin" and for its own builder
 * interface, and with null for any other name. Both builder methods return null when the plot view
 * or option does not match.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _SunburstPointVisibilityPolicyPlugin : IPointVisibilityPolicy, IPointVisibilityPolicyBuilder, IQueryInterface, IPlugin
	{
		private string pluginName;
		private string pluginType;
		private double pluginPriority;

		public static readonly _SunburstPointVisibilityPolicyPlugin _defaultPlugin = new _SunburstPointVisibilityPolicyPlugin();

		public _SunburstPointVisibilityPolicyPlugin()
		{
			this.PluginName = "SunburstPointVisibilityPolicy";
			this.PluginType = "PointVisibilityPolicy";
			this.priority = 0.0;
		}

		/// <summary>
		/// Sunburst points at depth 1 or less are always shown. A deeper point is hidden only when
		/// its key is null, so depth 2 with a null key gives false. Any view that is not a sunburst
		/// view is shown.
		/// </summary>
		public bool _shouldVisible(IPointView pointView)
		{
			ISunburstPointView SunburstPointView;
			if (pointView is ISunburstPointView)
			{
				SunburstPointView = pointView as ISunburstPointView;
				if (SunburstPointView._depth() <= 1)
				{
					return true;
				}
				if (SunburstPointView._key() == null)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns this shared policy only when the view is both hierarchical and sunburst. Any
		/// other plot view gets null.
		/// </summary>
		public IPointVisibilityPolicy _buildPointVisibilityPolicy(IPlotView plotView)
		{
			if (plotView is IHierarchicalPlotView && plotView is ISunburstPlotView)
			{
				return this;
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

		/// <summary>
		/// Names are compared exactly, so a name that differs only in case gives null.
		/// </summary>
		public IQueryInterface queryInterface(string name)
		{
			if (!(name == "IPlugin"))
			{
				if (!(name == "IPointVisibilityPolicyBuilder"))
				{
					return null;
				}
			}
			return this;
		}
	}

	public class _TreeMapPlotDefinition : _HierarchicalPlotDefinition
	{
		/// <summary>
		/// A null view builder takes the tree map one.
		/// </summary>
		public _TreeMapPlotDefinition(ILayoutDefinition layoutDefinition, IDataSchema schema, GrapeCity.DataVisualization.Options.IPlotOption option, IPlotViewBuilder plotViewBuilder = null)
			: base(layoutDefinition, schema, option, plotViewBuilder ?? new TreeMapPlotViewBuilder())
		{
		}

		/// <summary>
		/// Matches the option type string that the tree map plugin checks before building this
		/// definition.
		/// </summary>
		public override string _getType()
		{
			return "TreeMap";
		}

		public override string _getCoordinateSystemType()
		{
			return "Xy";
		}
	}

	public class _TreeMapPlotPlugin : IPlotDefinitionBuilder, IQueryInterface, IPlugin
	{
		private string pluginName;
		private string pluginType;
		private double pluginPriority;

		public static readonly _TreeMapPlotPlugin _defaultPlugin = new _TreeMapPlotPlugin();

		public _TreeMapPlotPlugin()
		{
			this.PluginName = "TreeMap";
			this.PluginType = "Plot";
			this.priority = 0.0;
		}

		public IPlotDefinition _buildPlotDefinition(IPlotListLayoutDefinition layoutDefinition, GrapeCity.DataVisualization.Options.IPlotOption option, IPlotDefinitionBuildContext context)
		{
			// The match on option.type is exact and case-sensitive. The data schema is found in
			// the layout by option.data. Passing a null view builder makes the definition use the
			// tree map view builder.
			if (option.type == "TreeMap")
			{
				return new _TreeMapPlotDefinition(layoutDefinition, layoutDefinition._findDataSchema(option.data), option, null);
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

		/// <summary>
		/// Any name other than these two returns null.
		/// </summary>
		public IQueryInterface queryInterface(string name)
		{
			if (!(name == "IPlugin"))
			{
				if (!(name == "IPlotDefinitionBuilder"))
				{
					return null;
				}
			}
			return this;
		}
	}
}
