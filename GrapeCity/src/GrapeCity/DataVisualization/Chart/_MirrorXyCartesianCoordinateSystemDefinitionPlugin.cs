/*
 * Plugin that builds Mirror XY Cartesian coordinate-system definitions and offers one shared
 * default instance, created in the static constructor. The constructor sets a fixed name, type and
 * priority, and the private setters keep these from changing later. A caller looks up a capability
 * by string name through queryInterface and then calls _buildCoordinateSystemDefinition. That
 * method returns a definition only for the "MirrorCartesianXy" type.
 */
using GrapeCity.DataVisualization.Options;

#nullable disable
namespace GrapeCity.DataVisualization.Chart;

public class _MirrorXyCartesianCoordinateSystemDefinitionPlugin : ICoordinateSystemDefinitionBuilder, IQueryInterface, IPlugin
{
	public static readonly _MirrorXyCartesianCoordinateSystemDefinitionPlugin _defaultPlugin;

	private string pluginName;

	private string pluginType;

	private double pluginPriority;

	public string PluginName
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

	public string PluginType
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

	public _MirrorXyCartesianCoordinateSystemDefinitionPlugin()
	{
		PluginName = "MirrorCoordinateSystem";
		PluginType = "CoordinateSystem";
		priority = 2.0;
	}

	public ICoordinateSystemDefinition _buildCoordinateSystemDefinition(IPlotListLayoutDefinition layoutDefinition, string type, HAlign? hAlign, VAlign? vAlign)
	{
		// Any other type string, null included, gets null from this builder, and hAlign and vAlign
		// are then ignored.
		if (type == "MirrorCartesianXy")
		{
			return new _MirrorXyCartesianCoordinateSystemDefinition(layoutDefinition, hAlign, vAlign, null);
		}
		return null;
	}

	/// <summary>
	/// Both known names return this same instance, and any other name, null included, returns null.
	/// The match is exact and case-sensitive.
	/// </summary>
	public IQueryInterface queryInterface(string name)
	{
		if (name == "ICoordinateSystemDefinitionBuilder")
		{
			return this;
		}
		if (name == "IPlugin")
		{
			return this;
		}
		return null;
	}

	static _MirrorXyCartesianCoordinateSystemDefinitionPlugin()
	{
		_defaultPlugin = new _MirrorXyCartesianCoordinateSystemDefinitionPlugin();
	}
}
