/*
 * Exposes the formatting of a single chart data point, forwarding explosion, negative inversion,
 * marker colors, size and style, and shadow to the wrapped point. ClearFormats and Delete pass
 * straight through.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records{
class DataPointWrapper
{
DataPointImpl point;
internal DataPointWrapper(DataPointImpl impl)
{
point=impl;
}
public CellBorder2 Border
{
get
{
// Border and Interior each build a new wrapper on every read over the point's own border or
// interior.
return new CellBorder2(point.Border);
}
}
public long Explosion
{
get
{
return point.Explosion;
}
set
{
point.Explosion=value;
}
}
public InteriorFormat2 Interior
{
get
{
return new InteriorFormat2(point.Interior);
}
}
public bool InvertIfNegative
{
get
{
return point.InvertIfNegative;
}
set
{
point.InvertIfNegative=value;
}
}
public global::System.Drawing.Color MarkerBackgroundColor
{
// Colors and color indexes are separate members and are forwarded independently; this wrapper does
// nothing to keep them in step.
get
{
return point.MarkerBackgroundColor;
}
set
{
point.MarkerBackgroundColor=value;
}
}
public int MarkerBackgroundColorIndex
{
get
{
return point.MarkerBackgroundColorIndex;
}
set
{
point.MarkerBackgroundColorIndex=value;
}
}
public global::System.Drawing.Color MarkerForegroundColor
{
get
{
return point.MarkerForegroundColor;
}
set
{
point.MarkerForegroundColor=value;
}
}
public int MarkerForegroundColorIndex
{
get
{
return point.MarkerForegroundColorIndex;
}
set
{
point.MarkerForegroundColorIndex=value;
}
}
public long MarkerSize
{
get
{
return point.MarkerSize;
}
set
{
point.MarkerSize=value;
}
}
public global::GrapeCity.SharpCells.Common.MarkerStyle MarkerStyle
{
get
{
return point.MarkerStyle;
}
set
{
point.MarkerStyle=value;
}
}
public bool Shadow
{
get
{
return point.Shadow;
}
set
{
point.Shadow=value;
}
}
public void ClearFormats()
{
point.ClearFormats();
}
public void Delete()
{
point.Delete();
}
}
}
