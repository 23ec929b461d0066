/*
 * Holds the settings for a floating swapped-bar data label: two padding numbers and a connecting
 * line. The padding setters pass the incoming value through the inherited validate call before
 * comparing it with the stored field, and through validate again when storing it. The constructor
 * sets both paddings to zero and the line to null. It then deserializes any supplied JSON element
 * into the same instance, so JSON values replace those defaults.
 */
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Linq.Expressions;
using GrapeCity.DataVisualization.Chart;
using System.Text.Json;
namespace GrapeCity.DataVisualization.Options{public class _BELROVANSwappedBarFloatingDataLabelOption : _DataLabelOption, GrapeCity.DataVisualization.Options.IGCESSwappedBarFloatingDataLabelOption{
[GrapeCity.DataVisualization.Chart.Validator(typeof(GrapeCity.DataVisualization.Chart._NumberValidator),new object[]{true,0})]
[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_NumberConverter),new object[]{true,0})]
public System.Double minPaddingInside
{
get{
return minPaddingInside_1789869669;
}
set{
// Validating before the equality test means the test sees the value that would actually be stored.
value=validate(value);
if(minPaddingInside_1789869669==value)
{
return;
}

minPaddingInside_1789869669=validate((System.Double)value);
}
}

[GrapeCity.DataVisualization.Chart.Validator(typeof(GrapeCity.DataVisualization.Chart._NumberValidator),new object[]{true,0})]
[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_NumberConverter),new object[]{true,0})]
public System.Double paddingOutside
{
get{
return paddingOutside_1719736473;
}
set{
value=validate(value);
if(paddingOutside_1719736473==value)
{
return;
}

paddingOutside_1719736473=validate((System.Double)value);
}
}

[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_LineStyleOptionConverter),new object[]{true})]
public GrapeCity.DataVisualization.Options.ILineStyleOption connectingLine
{
get{
return connectingLine_204384230;
}
set{
// Interface-typed operands compare by reference, so only the very same object counts as unchanged.
if(connectingLine_204384230==value)
{
return;
}

connectingLine_204384230=value;
}
}

/// <summary>
/// The base gets null, so the JSON is applied once, by the deserialize call below, after the
/// defaults are set.
/// </summary>
public _BELROVANSwappedBarFloatingDataLabelOption(System.Nullable<System.Text.Json.JsonElement>option=null,System.Boolean strictMode=false):base(null,strictMode)
{
minPaddingInside_1789869669=0;
paddingOutside_1719736473=0;
connectingLine_204384230=null;
if(option.HasValue)
{
OptionSerializer.deserialize<_BELROVANSwappedBarFloatingDataLabelOption>(this,option.Value,(GrapeCity.DataVisualization.Chart.JsonSerializerSettings)null);
}
}

System.Double minPaddingInside_1789869669;
System.Double paddingOutside_1719736473;
GrapeCity.DataVisualization.Options.ILineStyleOption connectingLine_204384230;
}
}
