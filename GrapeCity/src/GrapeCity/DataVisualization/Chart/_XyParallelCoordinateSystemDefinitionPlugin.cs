/*
 * Coordinate-system plugin that creates parallel Xy coordinate system definitions. The builder
 * answers only for the types "HorizontalParallelXy" and "VerticalParallelXy". It passes the
 * layout, type and alignments through, with null as the final argument, and returns null for any
 * other type.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using System;
	using GrapeCity.DataVisualization.TypeScript;
	using GrapeCity.DataVisualization.Chart.Components;
	using GrapeCity.DataVisualization.Options;
	using GrapeCity.DataVisualization.Chart;

	public class _XyParallelCoordinateSystemDefinitionPlugin : ICoordinateSystemDefinitionBuilder, IQueryInterface, IPlugin
	{

		/// <summary>
		/// Shared instance, created once by the static constructor.
		/// </summary>
		public static readonly _XyParallelCoordinateSystemDefinitionPlugin _defaultPlugin;
		static _XyParallelCoordinateSystemDefinitionPlugin() {
			_defaultPlugin=new _XyParallelCoordinateSystemDefinitionPlugin();
		}
		public _XyParallelCoordinateSystemDefinitionPlugin(){
			this.PluginName="CoordinateSystem";
			this.PluginType="CoordinateSystem";
			// Priority is only stored here; nothing in this class reads it.
			this.priority=1;
		}
		public ICoordinateSystemDefinition _buildCoordinateSystemDefinition(IPlotListLayoutDefinition layoutDefinition, string type, System.Nullable<GrapeCity.DataVisualization.Options.HAlign> hAlign, System.Nullable<GrapeCity.DataVisualization.Options.VAlign> vAlign){
			// Matching is exact and case-sensitive, so "VerticalParallelXY" gets null.
			if(type == "HorizontalParallelXy" || type == "VerticalParallelXy"){
				return (ICoordinateSystemDefinition)(new _XyParallelCoordinateSystemDefinition(layoutDefinition, type, hAlign, vAlign, null));
			}
			else{
				return (ICoordinateSystemDefinition)null;
			}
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
		/// Answers only for "ICoordinateSystemDefinitionBuilder" and "IPlugin"; every other name
		/// yields null.
		/// </summary>
		public IQueryInterface queryInterface(string name){
			if(name == "ICoordinateSystemDefinitionBuilder"){
				return (IQueryInterface)this;
			}
			if(name == "IPlugin"){
				return (IQueryInterface)this;
			}
			return (IQueryInterface)null;
		}
	}
}
