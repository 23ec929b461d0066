/*
 * Builds the axis dimensions and points for a stock (high, low, open, close) cartesian category
 * plot. Creating the X or Y dimension first tries a _StockDimensionBuilder, fed with the value
 * encoding, the plot's detail definitions, the first axis option of the matching type and the data
 * slices. If that builder returns null, the base class's dimension is used. Points are created
 * only when the group's Y value definition is an HLOC stock definition, and each point gets string
 * formatting resolved through the plugin collection.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Fsm;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
public class _StockCartesianCategoryPlotDataModel : _CartesianCategoryPlotDataModel
{
public _StockCartesianCategoryPlotDataModel(IDataSlices dataSlices,ICartesianPlotDefinition  definition,ICartesianCategoryEncodingDefinition  categoryEncodingDefinition): base(dataSlices,definition,categoryEncodingDefinition)
  {
}
protected override IDimension _createXDimension(IValueEncodingDefinition  valueDefinition,IDataSlices  dataSlices)
  {
 var sb = new _StockDimensionBuilder();

// Only the first X axis option is passed to the builder; when there is none, the builder receives
// null.
var xAxisOptions = _definition()._axisOptions.filter((a)=>
    {return(a.type == AxisType.X);
});

var sers = _cartesianPlotDefinition()._detailDefinitions();

var x = valueDefinition;

var sers2 =sers;

var xaxis = xAxisOptions.Count>0?xAxisOptions.@get(0):null;

var x2 = sb.build(x,sers2,xaxis,dataSlices);

// When the stock builder returns null, the regular cartesian X dimension is built instead.
if(x2 == null){
 return base._createXDimension(valueDefinition,dataSlices);
}
return x2;
  }
protected override IDimension _createYDimension(IValueEncodingDefinition  valueDefinition,IDataSlices  dataSlices)
  {
 var sb = new _StockDimensionBuilder();

var yAxisOptions = _definition()._axisOptions.filter((a)=>
    {return(a.type == AxisType.Y);
});

var sers = _cartesianPlotDefinition()._detailDefinitions();

var x = valueDefinition;

var sers2 =sers;

var yaxis = yAxisOptions.Count>0?yAxisOptions.@get(0):null;

var x2 = sb.build(x,sers2,yaxis,dataSlices);

if(x2 == null){
 // Same fallback as the X dimension, using the first Y axis option.
 return base._createYDimension(valueDefinition,dataSlices);
}
return x2;
  }
protected override ICartesianPointDataModel _createPoint(ICartesianGroupDataModel  group,IDataSlices  dataSlices,IDimensionValue  xValue,List<IDimensionValue>  yValues,IDetailValue  detailValue)
  {
// No point is returned when the base check rejects the X and Y values, when the group has no Y
// value definition, or when that definition is not an HLOC stock definition.
if(!_canCreatePoint(xValue,yValues)){
 return null;
}
 var valueDefinition = group._yValueDefinition();
if(valueDefinition == null){
 return null;
}
 var def = valueDefinition as IHlocStockValueEncodingDefinition;
if(!(def == null)){
 // Formatting comes from the default built-in builders, called with null and this plot's plugin
 // collection, and is handed to the point for its HLOC info.
 var stringFormatting = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(null,_definition()._pluginCollection);

return new _StockValuePointDataModel(this,group,dataSlices,xValue,yValues,detailValue,stringFormatting);
}
else {
 return null;
}
  }
}
}
