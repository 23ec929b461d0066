/*
 * A plot-definition builder that only handles plot options whose type is exactly "Empty" (an
 * ordinal, case-sensitive match). It turns such an option into an empty cartesian plot definition,
 * tied to the data schema that the layout finds for the option's data. A shared static instance is
 * provided, and it describes itself with name "Empty", type "Plot" and priority 1.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _EmptyCartesianPlotDefinitionPlugin : IPlotDefinitionBuilder
	{
		public static readonly _EmptyCartesianPlotDefinitionPlugin _defaultPlugin=new _EmptyCartesianPlotDefinitionPlugin();

		public _EmptyCartesianPlotDefinitionPlugin()
		{
			name = "Empty";
			type = "Plot";
			priority = 1;
		}

		#region IPlugin
		string _name = default;
		public string name
		{
			get => _name;
			private set => _name = value;
		}
		string _type = default;
		public string type
		{
			get => _type;
			private set => _type = value;
		}
		double _priority = default;
		public double priority
		{
			get => _priority;
			private set => _priority = value;
		}
		#endregion IPlugin

		#region IPlotDefinitionFactory
		public IQueryInterface queryInterface(string name)
		{
			// Any other interface name yields null, so callers must check the result.
			if (name == "IPlotDefinitionBuilder" || name == "IPlugin")
			{
				return this;
			}
			return null;
		}
		#endregion

		#region IPlotDefinitionBuilder
		public IPlotDefinition _buildPlotDefinition(IPlotListLayoutDefinition layoutDefinition, GrapeCity.DataVisualization.Options.IPlotOption option, IPlotDefinitionBuildContext context)
		{
			// Every other option type gets null rather than a definition.
			if (option.type == "Empty")
				return new _EmptyCartesianPlotDefinition(layoutDefinition, layoutDefinition._findDataSchema(option.data), option);
			return null;
		}
		#endregion

	}
}
