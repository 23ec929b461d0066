/*
 * Builds color legend definitions for hierarchical plots and exposes itself as a plugin. The build
 * step rejects non-hierarchical plots and any legend type other than color. It then splits the
 * field on ">" into levels, resolves each level against the plot's data schema, and pairs each
 * level by position with a caption taken from the comma-separated label. Every definition it
 * returns carries a new _HierarchicalColorLegendBuilder, which later produces the legend data
 * model.
 */
using GrapeCity.DataVisualization.Chart;using GrapeCity.DataVisualization.Options;using GrapeCity.DataVisualization.TypeScript;using System;using System.Collections.Generic;using System.Linq;using System.Text;using System.Threading.Tasks;namespace GrapeCity.DataVisualization.Chart
{
public class _HierarchicalLegendEncodingDefinitionBuilder:_LegendEncodingDefinitionBuilder,IPlugin,IQueryInterface
{
public static readonly _HierarchicalLegendEncodingDefinitionBuilder _defaultPlugin=new _HierarchicalLegendEncodingDefinitionBuilder();
private string _pluginName;
private string _pluginType;
private double _priority;
public _HierarchicalLegendEncodingDefinitionBuilder()
{
// Name, type and priority are fixed here, and their setters are private, so they cannot change
// after construction.
this.PluginName="HierarchicalLegend";this.PluginType="LegendDefinitionBuilder";this.priority=1d;}
public override ILegendDefinition _buildLegendDefinition(IPlotDefinition plotDefinition,IEncodingOption option,ILegendAdopter adopter,IEncodingsDefinitionContext context,IConfigPluginOption pluginOption)
{
if(!(plotDefinition is _HierarchicalPlotDefinition)){return null;}
var typeOption=this._legendType(option);
if(!typeOption.HasValue){return null;}
var type=typeOption.Value;
if(type!=LegendType.Color){return null;}
// A missing field still yields a color definition, but one with no data fields.
if(option.field==null){return new _HierarchicalLegendEncodingDefinition(plotDefinition as _HierarchicalPlotDefinition,LegendType.Color,null,new _HierarchicalColorLegendBuilder());}
// For example, field "A>B" with label "Region" gives level A the caption "Region" and level B a
// null caption, because levels beyond the caption count get none.
var dataFields=new List<IDataFieldDefinition>();var fields=_EscapedCharacterStringUtility._split(option.field,">");var captionArr=option.label==null?new List<string>():StringExtension.split(option.label,",");
for(var index=0;index<fields.Count;index++){
var dataField=_DataFieldDefinitionBuilder._dataFieldDefinitionBuilder._buildDataFieldDefinition(fields[index],(plotDefinition as _HierarchicalPlotDefinition)._dataSchema,index<captionArr.Count?captionArr[index]:null);if(dataField!=null){dataFields.Add(dataField);}}
// If no level resolves against the schema, the result is the same as for a missing field.
if(dataFields.Count<=0){return new _HierarchicalLegendEncodingDefinition(plotDefinition as _HierarchicalPlotDefinition,LegendType.Color,null,new _HierarchicalColorLegendBuilder());}
return new _HierarchicalLegendEncodingDefinition(plotDefinition as _HierarchicalPlotDefinition,type,dataFields,new _HierarchicalColorLegendBuilder());}
public string PluginName
{get{return this._pluginName;}
private set{this._pluginName=value;}}
public string PluginType
{get{return this._pluginType;}private set{this._pluginType=value;}}
public double priority
{get{return this._priority;}private set{this._priority=value;}}
public override IQueryInterface queryInterface(string name)
{switch(name){case"IPlugin":return this;case"ILegendEncodingDefinitionBuilder":return this;}return null;}}
}
