/*
 * Builds line plot definitions, and only for plot options whose type is exactly "Line". It pairs
 * the option with the data schema that the layout finds for the option's data. A shared static
 * instance is exposed, and its plugin identity is name "Line", type "Plot", priority 0.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _LineCartesianPlotDefinitionPlugin : IPlotDefinitionBuilder
	{
		public static readonly _LineCartesianPlotDefinitionPlugin _defaultPlugin = new _LineCartesianPlotDefinitionPlugin();

		public _LineCartesianPlotDefinitionPlugin()
		{
			name = "Line";
			type = "Plot";
			// The priority here is 0, while the Empty builder uses 1.
			priority = 0; 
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
			// It answers only to these two interface names and returns null for anything else.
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
			// Any other option type, including "Empty", returns null.
			if (option.type == "Line")
				return new _LineCartesianPlotDefinition(layoutDefinition, layoutDefinition._findDataSchema(option.data), option);
			return null;
		}
		#endregion

	}
}
