/*
 * Registers the "Area" plot type as a plugin. Queries for "IPlugin" or "IPlotDefinitionBuilder"
 * return the shared instance, and the build step turns an option whose type is "Area" into an area
 * plot definition using that option's data schema.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _AreaCartesianPlotDefinitionPlugin : IPlotDefinitionBuilder
	{
		public string name
        {
			get;private set;
        }

		public string type
		{
			get;private set;
		}

		public double priority
		{
			get;private set;
		}

		public _AreaCartesianPlotDefinitionPlugin()
		{
			this.name = "Area";
			this.type = "Plot";
			this.priority = 0;
		}
		public static readonly _AreaCartesianPlotDefinitionPlugin _defaultPlugin = new();

		/// <summary>
		/// Any other interface name returns null, so callers must check the result.
		/// </summary>
		public IQueryInterface queryInterface(string name)
		{
			switch (name)
			{
				case "IPlugin":
				case "IPlotDefinitionBuilder":
					return this;
				default:
					return null;
			}
		}
		public IPlotDefinition _buildPlotDefinition(IPlotListLayoutDefinition layoutDefinition, IPlotOption option, IPlotDefinitionBuildContext context)
		{
			// Options of other types give null, which leaves them to other builders.
			if (option.type == "Area")
			{
				return new _AreaCartesianPlotDefinition(layoutDefinition,
					layoutDefinition._findDataSchema(option.data), option, null, null, null);
			}
			return null;
		}
	}
}
