/*
 * Wraps a chart series and forwards its formatting members, but handles the data members (bubble
 * sizes, values, X values and name) specially. Setting one of these from a CellRange3 copies the
 * cells' current values into the series and also stores a link formula holding the range's
 * absolute, external A1 address. Setting it from any collection copies the items only. Reading one
 * re-resolves a stored link against the chart's workbook and refreshes the cached list before
 * returning it, so linked data reflects the cells at read time.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records{
class ChartSeries2
{
/// <summary>
/// The wrapped series; all state lives there, so several wrappers over one series see the same
/// data.
/// </summary>
ChartSeries series;
internal ChartSeries2(ChartSeries source)
{
series=source;
}
public global::GrapeCity.SharpCells.AxisGroup AxisGroup
{
get
{
return series.AxisGroup;
}
set
{
series.AxisGroup=value;
}
}
public global::GrapeCity.SharpCells.BarShape BarShape
{
get
{
return series.BarShape;
}
set
{
series.BarShape=value;
}
}
public CellBorder2 Border
{
get
{
return new CellBorder2(series.Border);
}
}
public object BubbleSizes
{
get
{
// With no link, the cached BubbleSizeValues are returned as last set.
if(series.BubbleSizeLink!=null)
{
// The link's text drops its first character, which for links written by the setter below is the
// leading '='; the address is then resolved from the workbook's first sheet with the TopLeft
// option.
CellRange3 linked=new CellRange3(Range.GetRangeFromFirstSheet(series.ParentGroup.ParentChart.Workbook,series.BubbleSizeLink.ToString().Substring(1),CellRange4.Cell.TopLeft));
// A new list replaces the old one, so values from an earlier read are not kept.
series.BubbleSizeValues=new global::System.Collections.ArrayList();
foreach(CellRange3 item in linked)series.BubbleSizeValues.Add(item.Value);
}
return series.BubbleSizeValues;
}
set
{
if(value is CellRange3)
{
CellRange3 range=(CellRange3)value;
series.BubbleSizeValues=new global::System.Collections.ArrayList();
foreach(CellRange3 item in range)series.BubbleSizeValues.Add(item.Value);
// The address is made absolute in rows and columns, external, and relative to A1 of the range's
// own worksheet, then parsed back as an A1 formula at origin 0,0.
series.BubbleSizeLink=Formula2.Parse("="+range.AddressRelativeTo(true,true,global::GrapeCity.SharpCells.ReferenceStyle.A1,true,range.Worksheet.Range["A1"]),range.Worksheet.wsImpl.Workbook,range.Worksheet.wsImpl,global::GrapeCity.SharpCells.ReferenceStyle.A1,0,0);
return;
}
// A plain collection is copied item by item and any existing link is left as it was; values of
// other types change nothing.
if(value is global::System.Collections.ICollection)
{
global::System.Collections.ICollection myList=(global::System.Collections.ICollection)value;
series.BubbleSizeValues=new global::System.Collections.ArrayList();
foreach(object item in myList)series.BubbleSizeValues.Add(item);
}
}
}
public global::GrapeCity.SharpCells.ChartType ChartType
{
get
{
return series.ChartType;
}
set
{
series.ChartType=value;
}
}
public long Explosion
{
get
{
return series.Explosion;
}
set
{
series.Explosion=value;
}
}
public bool Has3DEffect
{
get
{
return series.Has3DEffect;
}
set
{
series.Has3DEffect=value;
}
}
public bool HasLeaderLines
{
get
{
return series.HasLeaderLines;
}
set
{
series.HasLeaderLines=value;
}
}
public InteriorFormat2 Interior
{
get
{
return new InteriorFormat2(series.Interior);
}
}
public bool InvertIfNegative
{
get
{
return series.InvertIfNegative;
}
set
{
series.InvertIfNegative=value;
}
}
public global::System.Drawing.Color MarkerBackgroundColor
{
get
{
return series.MarkerBackgroundColor;
}
set
{
series.MarkerBackgroundColor=value;
}
}
public int MarkerBackgroundColorIndex
{
get
{
return series.MarkerBackgroundColorIndex;
}
set
{
series.MarkerBackgroundColorIndex=value;
}
}
public global::System.Drawing.Color MarkerForegroundColor
{
get
{
return series.MarkerForegroundColor;
}
set
{
series.MarkerForegroundColor=value;
}
}
public int MarkerForegroundColorIndex
{
get
{
return series.MarkerForegroundColorIndex;
}
set
{
series.MarkerForegroundColorIndex=value;
}
}
public long MarkerSize
{
get
{
return series.MarkerSize;
}
set
{
series.MarkerSize=value;
}
}
public global::GrapeCity.SharpCells.Common.MarkerStyle MarkerStyle
{
get
{
return series.MarkerStyle;
}
set
{
series.MarkerStyle=value;
}
}
public object Name
{
get
{
// A linked name is replaced by the linked cell's value converted to a string.
if(series.LinkedFormat!=null)
{
CellRange3 linked=new CellRange3(Range.GetRangeFromFirstSheet(series.ParentGroup.ParentChart.Workbook,series.LinkedFormat.ToString().Substring(1),CellRange4.Cell.TopLeft));
series.Name=global::System.Convert.ToString(linked.Value);
}
return series.Name;
}
set
{
if(value is CellRange3)
{
CellRange3 range=(CellRange3)value;
// The name takes the range's current value as text before the link is stored.
series.Name=range.Value.ToString();
series.LinkedFormat=Formula2.Parse("="+range.AddressRelativeTo(true,true,global::GrapeCity.SharpCells.ReferenceStyle.A1,true,range.Worksheet.Range["A1"]),range.Worksheet.wsImpl.Workbook,range.Worksheet.wsImpl,global::GrapeCity.SharpCells.ReferenceStyle.A1,0,0);
return;
}
// Any other value becomes the name through ToString.
series.Name=value.ToString();
}
}
public bool Shadow
{
get
{
return series.Shadow;
}
set
{
series.Shadow=value;
}
}
public bool Smooth
{
get
{
return series.Smooth;
}
set
{
series.Smooth=value;
}
}
public long Type
{
get
{
return series.Type;
}
set
{
series.Type=value;
}
}
public object Values
{
get
{
// Same refresh as BubbleSizes, writing into ValuesNumbers.
if(series.ValuesLink!=null)
{
CellRange3 linked=new CellRange3(Range.GetRangeFromFirstSheet(series.ParentGroup.ParentChart.Workbook,series.ValuesLink.ToString().Substring(1),CellRange4.Cell.TopLeft));
series.ValuesNumbers=new global::System.Collections.ArrayList();
foreach(CellRange3 item in linked)series.ValuesNumbers.Add(item.Value);
}
return series.ValuesNumbers;
}
set
{
// Same two input forms as BubbleSizes: a range both copies values and sets ValuesLink.
if(value is CellRange3)
{
CellRange3 range=(CellRange3)value;
series.ValuesNumbers=new global::System.Collections.ArrayList();
foreach(CellRange3 item in range)series.ValuesNumbers.Add(item.Value);
series.ValuesLink=Formula2.Parse("="+range.AddressRelativeTo(true,true,global::GrapeCity.SharpCells.ReferenceStyle.A1,true,range.Worksheet.Range["A1"]),range.Worksheet.wsImpl.Workbook,range.Worksheet.wsImpl,global::GrapeCity.SharpCells.ReferenceStyle.A1,0,0);
return;
}
if(value is global::System.Collections.ICollection)
{
global::System.Collections.ICollection myList=(global::System.Collections.ICollection)value;
series.ValuesNumbers=new global::System.Collections.ArrayList();
foreach(object item in myList)series.ValuesNumbers.Add(item);
}
}
}
public object XValues
{
get
{
// Same refresh as BubbleSizes, writing into XValuesNumbers.
if(series.XValuesLink!=null)
{
CellRange3 linked=new CellRange3(Range.GetRangeFromFirstSheet(series.ParentGroup.ParentChart.Workbook,series.XValuesLink.ToString().Substring(1),CellRange4.Cell.TopLeft));
series.XValuesNumbers=new global::System.Collections.ArrayList();
foreach(CellRange3 item in linked)series.XValuesNumbers.Add(item.Value);
}
return series.XValuesNumbers;
}
set
{
if(value is CellRange3)
{
CellRange3 range=(CellRange3)value;
series.XValuesNumbers=new global::System.Collections.ArrayList();
foreach(CellRange3 item in range)series.XValuesNumbers.Add(item.Value);
series.XValuesLink=Formula2.Parse("="+range.AddressRelativeTo(true,true,global::GrapeCity.SharpCells.ReferenceStyle.A1,true,range.Worksheet.Range["A1"]),range.Worksheet.wsImpl.Workbook,range.Worksheet.wsImpl,global::GrapeCity.SharpCells.ReferenceStyle.A1,0,0);
return;
}
if(value is global::System.Collections.ICollection)
{
global::System.Collections.ICollection myList=(global::System.Collections.ICollection)value;
series.XValuesNumbers=new global::System.Collections.ArrayList();
foreach(object item in myList)series.XValuesNumbers.Add(item);
}
}
}
public void ClearFormats()
{
series.ClearFormats();
}
public void Delete()
{
series.Delete();
}
public DataPointCollection Points
{
get
{
// Each access builds a new DataPointCollection over the series' points.
return new DataPointCollection(series.Points);
}
}
public TrendlineCollection2 Trendlines
{
get
{
return new TrendlineCollection2(series.Trendlines);
}
}
}
}
