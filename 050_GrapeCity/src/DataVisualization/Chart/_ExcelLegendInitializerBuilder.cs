/*
 * Picks the legend initializer for a plot area's legend. A single legend gets an
 * _ExcelLegendInitializer only when its model is a _ValueDataPointItemizedLegendDataModel and its
 * definition is a _SingleDataFieldLegendEncodingDefinition. A merged value legend gets an
 * _ExcelMergedValueLegendInitializer built from its definitions. Any other legend yields null. The
 * plugin's name, type and priority are fixed in the constructor and cannot be changed from
 * outside.
 */
namespace GrapeCity.DataVisualization.Chart 
{
	using GrapeCity.DataVisualization.TypeScript;
	
	public class _ExcelLegendInitializerBuilder : ILegendInitializerBuilder, IQueryInterface, IPlugin
	{
		public _ExcelLegendInitializerBuilder()
		{
			this.name = "ExcelLegendInitializer";
			this.type = "LegendInitializerBuilder";
			this.priority = 0;
		}
		
		/// <summary>
		/// Shared instance; apart from its fixed identity fields, the builder holds no state.
		/// </summary>
		public static readonly _ExcelLegendInitializerBuilder _defaultPlugin = new _ExcelLegendInitializerBuilder();
		
		public ILegendInitializer _buildLegendInitializer(IPlotAreaView plotAreaView, ILegendDataModel legend)
		{
			if (legend is ISingleLegendDataModel)
			{
				var sl = legend as ISingleLegendDataModel;
				var definition = sl._definition;
				// Both the model type and the definition type must match; a single legend that
				// fails either check falls through to return null.
				if (sl is _ValueDataPointItemizedLegendDataModel && definition is _SingleDataFieldLegendEncodingDefinition)
				{
					return new _ExcelLegendInitializer(plotAreaView, sl as _ValueDataPointItemizedLegendDataModel, definition as _SingleDataFieldLegendEncodingDefinition);
				}
			}
			else if (legend is IMergedLegendDataModel)
			{
				if (legend is _MergedValueLegendDataModel)
				{
					var definitions = (legend as _MergedValueLegendDataModel)._definitions.asArray();
					return new _ExcelMergedValueLegendInitializer(plotAreaView, legend as _MergedValueLegendDataModel, definitions);
				}
			}
			// Null means this builder does not handle the given legend.
			return null;
		}
		
		private string _name;
		
		public string name
		{
			get
			{
				return this._name;
			}
			private set
			{
				this._name = value;
			}
		}
		
		private string _type;
		
		public string type
		{
			get
			{
				return this._type;
			}
			private set
			{
				this._type = value;
			}
		}
		
		private double _priority;
		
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
		
		/// <summary>
		/// Returns this builder only for "ILegendInitializerBuilder" and "IPlugin"; any other name,
		/// including "IQueryInterface", gives null.
		/// </summary>
		public IQueryInterface queryInterface(string name)
		{
			switch (name)
			{
				case "ILegendInitializerBuilder":
				case "IPlugin":
				{
					return this;
				}
				
				default:
				{
					return null;
				}
			}
		}
	}
}
