/*
 * Wraps a named style, exposing its read-only Name, new border and interior wrappers on each read,
 * and ClearFormats.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records{
class StyleWrapper
{
StyleImpl style;
internal StyleWrapper(StyleImpl impl)
{
style=impl;
}
public CellBorder2 Border
{
get
{
return new CellBorder2(style.Border);
}
}
public InteriorFormat2 Interior
{
get
{
return new InteriorFormat2(style.Interior);
}
}
public string Name
{
get
{
return style.Name;
}
}
public void ClearFormats()
{
style.ClearFormats();
}
}
}
