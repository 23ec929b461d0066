using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Chart
{
    public class  _ValuesNameLegendInitializerBuilder: ILegendInitializerBuilder, IQueryInterface, IPlugin
    {
        public  static readonly _ValuesNameLegendInitializerBuilder _defaultPlugin = new _ValuesNameLegendInitializerBuilder();
        private  string _pluginName;
        private  string _pluginType;
        private  double _priority;

                   
        public  _ValuesNameLegendInitializerBuilder():base(){
            this.PluginName = "ValuesNameLegendInitializerBuilder";
            this.PluginType = "LegendInitializerBuilder";
            this.priority = 0;
        }

        public  ILegendInitializer _buildLegendInitializer(IPlotAreaView plotAreaView,ILegendDataModel legend){
            ILegendDefinition definition = legend._getDefinition();

            if(!(definition is _ValuesNameLegendEncodingDefinition)){
                return null;
            }

            if(legend is _ValuesNameDataPointItemizedLegendDataModel){
                return new _ValuesNameLegendInitializer(plotAreaView,(_ValuesNameDataPointItemizedLegendDataModel)legend,(_ValuesNameLegendEncodingDefinition)definition);
            }

            _MergedValuesNameLegendDataModel merged = legend as _MergedValuesNameLegendDataModel;
            if(merged != null){
                List<_ValuesNameLegendEncodingDefinition> _definitions = merged._definitions.asArray<_ValuesNameLegendEncodingDefinition>();
                return new _MergedValuesNameLegendInitializer(plotAreaView,merged,_definitions);
            }

            return null;
        }

                #region 实现属性与方法

        public string PluginName{get{return this._pluginName;}private set{this._pluginName=value;}}

        public string PluginType{get{return this._pluginType;}private set{this._pluginType=value;}}

        public double priority{get{return this._priority;}private set{this._priority=value;}}

        public IQueryInterface queryInterface(string name){
			if(name == "ILegendInitializerBuilder"){
				return this;
			}
			if(name == "IPlugin"){
				return this;
			}
			return null;
		}
        #endregion
    }
}
