/*
 * Wraps a defined name, exposing its read-only Name, a new border wrapper on each read, and
 * Delete.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records{
class DefinedName
{
DefinedNameImpl definedName;
internal DefinedName(DefinedNameImpl impl)
{
definedName=impl;
}
public CellBorder2 Border
{
get
{
return new CellBorder2(definedName.Border);
}
}
public string Name
{
get
{
return definedName.Name;
}
}
public void Delete()
{
definedName.Delete();
}
}
}
