/*
 * Registers the scatter plot type as a plugin through a shared default instance. When asked to
 * build, it turns an option whose type is "Scatter" into a scatter plot definition, looking up the
 * data schema from the layout, and returns null for any other type.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _ScatterCartesianPlotDefinitionPlugin : IPlotDefinitionBuilder
	{
		public _ScatterCartesianPlotDefinitionPlugin()
		{
			name = "Scatter";
			type = "Plot";
			priority = 0;
		}

		public static readonly _ScatterCartesianPlotDefinitionPlugin _defaultPlugin = new _ScatterCartesianPlotDefinitionPlugin();

		public IPlotDefinition _buildPlotDefinition(IPlotListLayoutDefinition layoutDefinition, IPlotOption option, IPlotDefinitionBuildContext context)
		{
			// This is an exact, case-sensitive string match, so "scatter" returns null.
			if (option.type == "Scatter")
				return new _ScatterCartesianPlotDefinition(layoutDefinition, layoutDefinition._findDataSchema(option.data), option);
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

		private string _name;

		private string _type;

		public double priority
		{
			get
			{
				return this._priority;
			}
			private set
			{
				this._priority = value;
			}
		}

		private double _priority;

		/// <summary>
		/// Both "IPlugin" and "IPlotDefinitionBuilder" resolve to this same instance; any other
		/// name returns null.
		/// </summary>
		public IQueryInterface queryInterface(string name)
		{
			if (name == "IPlugin")
				return this;
			if (name == "IPlotDefinitionBuilder")
				return this;
			return null;
		}
	}
}
