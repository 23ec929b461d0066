/*
 * Registers a plot-definition builder plugin that turns a plot option of type "Line" into a
 * parallel line plot definition. The build method creates the view, data and legend-symbol
 * builders and constructs the definition on the "Xy" coordinate system type. It keeps the
 * definition only if its value encodings are parallel ones, and returns null otherwise.
 * queryInterface exposes the same instance under the builder and plugin interface names.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using GrapeCity.DataVisualization.TypeScript;
	using GrapeCity.DataVisualization.Chart.Components;
	using GrapeCity.DataVisualization.Options;
	using GrapeCity.DataVisualization.Chart;

	public class _LineRadialParallelPlotPlugin : IPlotDefinitionBuilder, IQueryInterface, IPlugin
	{

		/// <summary>
		/// Shared instance, created once by the static constructor.
		/// </summary>
		public static readonly _LineRadialParallelPlotPlugin _defaultPlugin;
		static _LineRadialParallelPlotPlugin() {
			_defaultPlugin=new _LineRadialParallelPlotPlugin();
		}
		public _LineRadialParallelPlotPlugin(){
			this.PluginName="Line";
			this.PluginType="Plot";
			this.priority=2;
		}
		public IPlotDefinition _buildPlotDefinition(IPlotListLayoutDefinition layoutDefinition, IPlotOption option, IPlotDefinitionBuildContext context){
			if(option.type == "Line"){
				IDataSchema dataSchema=layoutDefinition._findDataSchema(option.data);
				_LineRadialParallelPlotViewBuilder plotViewBuilder=new _LineRadialParallelPlotViewBuilder();
				_ParallelPlotDataBuilder dataBuilder=new _ParallelPlotDataBuilder();
				// Both flags are false: no symbols are shown and the symbol style is not used.
				_LineRadialParallelLegendSymbolViewBuilder legendSymbolViewBuilder=new _LineRadialParallelLegendSymbolViewBuilder(false, false);
				_LineRadialParallelPlotDefinition lineRadialParallelPlotDefinition=new _LineRadialParallelPlotDefinition(layoutDefinition, dataSchema, option, "Xy", plotViewBuilder, dataBuilder, legendSymbolViewBuilder, null);
				IValueEncodingDefinition[] valueDefinitions=lineRadialParallelPlotDefinition._getValueDefinitions();
				// Only the first value encoding is checked. A definition with no value encodings,
				// or whose first one is not an IParallelValueEncodingDefinition, is dropped and
				// null is returned.
				if((IValueEncodingDefinition[])null != (IValueEncodingDefinition[])valueDefinitions && valueDefinitions.Length > 0 && (object)valueDefinitions.@get(0) is IParallelValueEncodingDefinition){
					return (IPlotDefinition)lineRadialParallelPlotDefinition;
				}
				else{
					return (IPlotDefinition)null;
				}
			}
			return (IPlotDefinition)null;
		}
		private string _pluginName;
		public string PluginName{
			get {
				return this._pluginName;
			}
			private set {
				this._pluginName=value;
			}
		}
		private string _pluginType;
		public string PluginType{
			get {
				return this._pluginType;
			}
			private set {
				this._pluginType=value;
			}
		}
		private double _priority;
		public double priority{
			get {
				return this._priority;
			}
			private set {
				this._priority=value;
			}
		}
		/// <summary>
		/// Returns this instance for "IPlotDefinitionBuilder" or "IPlugin". Any other name gets
		/// null, including "IQueryInterface".
		/// </summary>
		public IQueryInterface queryInterface(string name){
			if(name == "IPlotDefinitionBuilder"){
				return (IQueryInterface)this;
			}
			if(name == "IPlugin"){
				return (IQueryInterface)this;
			}
			return (IQueryInterface)null;
		}
	}
}
