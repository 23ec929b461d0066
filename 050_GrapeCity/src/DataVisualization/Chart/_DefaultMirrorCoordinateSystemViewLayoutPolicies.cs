/*
 * Holds the shared state of a coordinate system definition and provides a plugin that builds the
 * mirror polygonal Cartesian variant. The base definition copies the plugin collection, config
 * option and plot area option from its owning layout definition when it is constructed, and it
 * forwards data-schema lookups to that layout. Its plot and axis definition lists start empty for
 * callers to fill. The plugin answers interface queries with itself and builds a definition for
 * only one type string.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// Subclasses supply the type string and the view builder. Every property setter is private, so
	/// after construction only the contents of the two lists can change.
	/// </summary>
	public abstract class _BaseCoordinateSystemDefinition:ICoordinateSystemDefinition
	{
		private readonly IPlotListLayoutDefinition ownerLayoutDefinition;
		private readonly List<IAxisDefinition> axisDefinitions;
		private string typeValue;
		private HAlign? hAlignValue;
		private VAlign? vAlignValue;
		private GrapeCity.DataVisualization.Options.IConfigOption configOptionValue;
		private GrapeCity.DataVisualization.Options.IPlotAreaOption plotAreaOptionValue;
		private PluginCollection pluginCollectionValue;
		private List<IPlotDefinition> plotDefinitionsValue;
		private ICoordinateSystemViewBuilder viewBuilderValue;
		public _BaseCoordinateSystemDefinition(IPlotListLayoutDefinition layoutDefinition, string type, HAlign? hAlign, VAlign? vAlign, ICoordinateSystemViewBuilder coordinateSystemViewBuilder)
		{
			this.ownerLayoutDefinition = layoutDefinition;
			this._type = type;
			this._hAlign = hAlign;
			this._vAlign = vAlign;
			// These three values are read once from the layout definition, so if the layout later
			// points its properties at other objects, this definition keeps the old ones.
			this._pluginCollection = layoutDefinition._pluginCollection;
			this._dvConfigOption = layoutDefinition._dvConfigOption;
			this._plotAreaOption = layoutDefinition._plotAreaOption;
			// Both lists start empty and are handed out by reference, so plots and axes are
			// registered by adding to the returned lists.
			this._plotDefinitions = new List<IPlotDefinition>();
			this.axisDefinitions = new List<IAxisDefinition>();
			this._viewBuilder = coordinateSystemViewBuilder;
		}
		public string _type
		{
			get
			{
				return this.typeValue;
			}
			private set
			{
				this.typeValue = value;
			}
		}
		public HAlign? _hAlign
		{
			get
			{
				return this.hAlignValue;
			}
			private set
			{
				this.hAlignValue = value;
			}
		}
		public VAlign? _vAlign
		{
			get
			{
				return this.vAlignValue;
			}
			private set
			{
				this.vAlignValue = value;
			}
		}
		public GrapeCity.DataVisualization.Options.IConfigOption _dvConfigOption
		{
			get
			{
				return this.configOptionValue;
			}
			private set
			{
				this.configOptionValue = value;
			}
		}
		public GrapeCity.DataVisualization.Options.IPlotAreaOption _plotAreaOption
		{
			get
			{
				return this.plotAreaOptionValue;
			}
			private set
			{
				this.plotAreaOptionValue = value;
			}
		}
		public PluginCollection _pluginCollection
		{
			get
			{
				return this.pluginCollectionValue;
			}
			private set
			{
				this.pluginCollectionValue = value;
			}
		}
		public List<IPlotDefinition> _plotDefinitions
		{
			get
			{
				return this.plotDefinitionsValue;
			}
			private set
			{
				this.plotDefinitionsValue = value;
			}
		}
		public ICoordinateSystemViewBuilder _viewBuilder
		{
			get
			{
				return this.viewBuilderValue;
			}
			private set
			{
				this.viewBuilderValue = value;
			}
		}
		/// <summary>
		/// Schema lookups are not stored here. Each call goes to the owning layout definition, so
		/// the result follows that layout's current schemas.
		/// </summary>
		public IDataSchema _findDataSchema(string name)
		{
			return this.ownerLayoutDefinition._findDataSchema(name);
		}
		public List<IAxisDefinition> _axisDefinitions
		{
			get
			{
				return this.axisDefinitions;
			}
		}
	}
	public class _MirrorPolygonalCartesianCoordinateSystemDefinitionPlugin:ICoordinateSystemDefinitionBuilder, IQueryInterface, IPlugin
	{
		/// <summary>
		/// The static constructor creates this shared instance once, when the class is first used.
		/// </summary>
		public static readonly _MirrorPolygonalCartesianCoordinateSystemDefinitionPlugin _defaultPlugin;
		private string nameValue;
		private string typeValue;
		private double priorityValue;
		public _MirrorPolygonalCartesianCoordinateSystemDefinitionPlugin():base()
		{
			this.name = "MirrorCoordinateSystem";
			this.type = "CoordinateSystem";
			this.priority = 2;
		}
		public ICoordinateSystemDefinition _buildCoordinateSystemDefinition(IPlotListLayoutDefinition layoutDefinition, string type, HAlign? hAlign, VAlign? vAlign)
		{
			// The comparison is exact and case-sensitive. Any other type string, including null,
			// gives null rather than throwing an exception.
			if (type == "MirrorCartesianPolygonal")
			{
				return new _MirrorPolygonalCartesianCoordinateSystemDefinition(layoutDefinition, hAlign, vAlign);
			}
			return null;
		}
		public string name
		{
			get
			{
				return this.nameValue;
			}
			private set
			{
				this.nameValue = value;
			}
		}
		public string type
		{
			get
			{
				return this.typeValue;
			}
			private set
			{
				this.typeValue = value;
			}
		}
		public double priority
		{
			get
			{
				return this.priorityValue;
			}
			private set
			{
				this.priorityValue = value;
			}
		}
		/// <summary>
		/// Returns this same object for either supported interface name, and null for any other
		/// name, including null.
		/// </summary>
		public IQueryInterface queryInterface(string name)
		{
			switch (name)
			{
				case "IPlugin":
				case "ICoordinateSystemDefinitionBuilder":
				{
					return this;
				}
				default:
				{
					return null;
				}
			}
		}
		static _MirrorPolygonalCartesianCoordinateSystemDefinitionPlugin()
		{
			_defaultPlugin = new _MirrorPolygonalCartesianCoordinateSystemDefinitionPlugin();
		}
	}
}
