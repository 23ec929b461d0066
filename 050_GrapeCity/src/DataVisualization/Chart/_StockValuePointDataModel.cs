/*
 * Holds one stock point's four Y values (high, low, open, close) and exposes them as raw values,
 * as numbers, as fields of the point's item, and through an "IHLOCValue" query. _generateValues
 * runs the base step first, then requires at least four Y values in a fixed order. The point's own
 * value is the high-low range. The four fields are assigned only in _generateValues, so the
 * accessors rely on it having run first.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Fsm;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
public class _StockValuePointDataModel : _ValuePointDataModel,IStockValuePointDataModel
{
 private IDimensionValue yh;
 private IDimensionValue yl;
 private IDimensionValue yo;
 private IDimensionValue yc;
 /// <summary>
 /// The point's value is the range, e.g. high 12.5 and low 10 give 2.5.
 /// </summary>
 private Nullable<double> _yy;
 private readonly IStringFormatting _stringFormatting;
public DataValueType high {
get{
 return (((yh).rawValue));
}
}
public DataValueType low {
get{
 return (((yl).rawValue));
}
}
public DataValueType open {
get{
 return (((yo).rawValue));
}
}
public DataValueType close {
get{
 return (((yc).rawValue));
}
}
#region StockValuePointDataModel
public override Nullable<double>  _value(){
    return _yy;
}
public Nullable<double>  _getHigh(){
    return yh._value();
}
public Nullable<double>  _getLow(){
    return yl._value();
}
public Nullable<double>  _getOpen(){
    return yo._value();
}
public Nullable<double>  _getClose(){
    return yc._value();
}
protected override void _generateValues(){

 Nullable<double> hv = default(Nullable<double>);
 Nullable<double> lv = default(Nullable<double>);

base._generateValues();

// Fewer than four Y values is an error, which is reported with the actual count.
if(_yValues().Count < 4){
throw new RuntimeError(ErrorCode.InvalidArgument,new object[]{_yValues().Count});
}

// Y values are read by position: index 0 is high, 1 is low, 2 is open and 3 is close. Any values
// past the fourth are ignored.
yh = ((@_yValues())).@get(0);
yl = ((@_yValues())).@get(1);
yo = ((@_yValues())).@get(2);
yc = ((@_yValues())).@get(3);
hv = yh._value();
lv = yl._value();
// If the high or the low is NaN or missing, the range is left null rather than computed.
if(Functions.isNaN(hv) || ((hv)== (null))){
 _yy = null;
}
else if(Functions.isNaN(lv) || ((lv)== (null))){
 _yy = null;
}
else {
_yy = (((hv)).Value - ((lv)).Value);
}
}
protected override void _generateItem(){
 {
 base._generateItem();

 var item = _item();

// Each numeric value is added to the item under its own name, alongside the fields set by the base
// item.
item.@set("high",((DataValueType)(_getHigh())));

item.@set("low",((DataValueType)(_getLow())));

item.@set("open",((DataValueType)(_getOpen())));

item.@set("close",((DataValueType)(_getClose())));
}
}
#endregion StockValuePointDataModel
  public _StockValuePointDataModel(ICartesianPlotDataModel  plot,ICartesianGroupDataModel  group,IDataSlices  dataSlices,IDimensionValue  xValue,List<IDimensionValue>  yValues,IDetailValue  detailValue,IStringFormatting  stringFormatting): base(plot,group,dataSlices,xValue,yValues,detailValue)
  {
 this._stringFormatting = stringFormatting;
  }
public override IQueryInterface queryInterface(string name){
// The "IHLOCValue" query returns a new snapshot of the four numbers, using the formatting given at
// construction. Any other name goes to the base class.
if(((name)== ("IHLOCValue"))){
 return(new _HLOCValueInfo(_getHigh(),_getLow(),_getOpen(),_getClose(),_stringFormatting));
}
return base.queryInterface(name);
  }
}
}
