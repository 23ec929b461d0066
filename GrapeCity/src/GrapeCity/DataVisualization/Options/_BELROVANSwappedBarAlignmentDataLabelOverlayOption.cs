/*
 * Holds the settings for a swapped-bar data label that is placed by alignment. Each property reads
 * its own private field, and its setter returns early when the new value equals the stored one.
 * The JsonConverter attribute on each property names the converter used when the option is read
 * from or written to JSON. The constructor sets every field to its default first. Only then, if a
 * JSON element is given, does OptionSerializer.deserialize write into this same instance, so JSON
 * values replace the defaults.
 */
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Linq.Expressions;
using GrapeCity.DataVisualization.Chart;
using System.Text.Json;
namespace GrapeCity.DataVisualization.Options{public class _BELROVANSwappedBarAlignmentDataLabelOverlayOption : _DataLabelOption, GrapeCity.DataVisualization.Options.IGCESSwappedBarAlignmentDataLabelOption{
[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_EnumConverter),new object[]{true,typeof(GrapeCity.DataVisualization.Options.DataLabelShapeType)})]
public System.Nullable<GrapeCity.DataVisualization.Options.DataLabelShapeType>shape
{
get{
return shape_100663431;
}
set{
// Nullable comparison is lifted, so two nulls count as equal and the assignment is skipped.
if(shape_100663431==value)
{
return;
}

shape_100663431=value;
}
}

[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_NumberConverter),new object[]{true})]
public System.Nullable<System.Double>angle
{
get{
return angle_1706169789;
}
set{
if(angle_1706169789==value)
{
return;
}

angle_1706169789=value;
}
}

/// <summary>
/// The converter arguments include VAlign.Top, the same value the constructor sets as this field's
/// default.
/// </summary>
[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_EnumConverter),new object[]{true,typeof(GrapeCity.DataVisualization.Options.VAlign),GrapeCity.DataVisualization.Options.VAlign.Top})]
public GrapeCity.DataVisualization.Options.VAlign vAlign
{
get{
return vAlign_366185576;
}
set{
if(vAlign_366185576==value)
{
return;
}

vAlign_366185576=value;
}
}

/// <summary>
/// The converter arguments include SwapBarHAlign.Auto, the same value the constructor assigns to
/// the backing field.
/// </summary>
[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_EnumConverter),new object[]{true,typeof(GrapeCity.DataVisualization.Options.SwapBarHAlign),GrapeCity.DataVisualization.Options.SwapBarHAlign.Auto})]
public GrapeCity.DataVisualization.Options.SwapBarHAlign hAlign
{
get{
return hAlign_371779680;
}
set{
if(hAlign_371779680==value)
{
return;
}

hAlign_371779680=value;
}
}

[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_StringConverter),new object[]{false})]
public System.String offset
{
get{
return offset_1019579940;
}
set{
if(offset_1019579940==value)
{
return;
}

offset_1019579940=value;
}
}

[GrapeCity.DataVisualization.Chart.JsonConverter(typeof(_LineStyleOptionConverter),new object[]{true})]
public GrapeCity.DataVisualization.Options.ILineStyleOption connectingLine
{
get{
return connectingLine_204384230;
}
set{
// Interface-typed operands compare by reference here, so a separate but identical line style
// object is still stored.
if(connectingLine_204384230==value)
{
return;
}

connectingLine_204384230=value;
}
}

/// <summary>
/// The base receives null rather than option, so the JSON is applied only by the deserialize call
/// below, after the defaults are in place.
/// </summary>
public _BELROVANSwappedBarAlignmentDataLabelOverlayOption(System.Nullable<System.Text.Json.JsonElement>option=null,System.Boolean strictMode=false):base(null,strictMode)
{
offset_1019579940=null;
angle_1706169789=null;
hAlign_371779680=GrapeCity.DataVisualization.Options.SwapBarHAlign.Auto;
vAlign_366185576=GrapeCity.DataVisualization.Options.VAlign.Top;
shape_100663431=null;
connectingLine_204384230=null;
// Without a JSON element the object keeps the defaults: Auto, Top, and null for the other four
// fields.
if(option.HasValue)
{
OptionSerializer.deserialize<_BELROVANSwappedBarAlignmentDataLabelOverlayOption>(this,option.Value,(GrapeCity.DataVisualization.Chart.JsonSerializerSettings)null);
}
}

System.String offset_1019579940;
System.Nullable<System.Double> angle_1706169789;
GrapeCity.DataVisualization.Options.SwapBarHAlign hAlign_371779680;
GrapeCity.DataVisualization.Options.VAlign vAlign_366185576;
System.Nullable<GrapeCity.DataVisualization.Options.DataLabelShapeType>shape_100663431;
GrapeCity.DataVisualization.Options.ILineStyleOption connectingLine_204384230;
}
}
