/*
 * Exposes a sheet's protection permission flags, each a bool read from and written to the wrapped
 * SheetProtection. The flags cover formatting, inserting and deleting of rows and columns,
 * hyperlinks, sorting, filtering and pivot tables.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records{
class ProtectionWrapper
{
/// <summary>
/// Readonly, so a wrapper always targets the protection object it was built with.
/// </summary>
readonly SheetProtection protection;
internal ProtectionWrapper(SheetProtection sheetProtection)
{
protection=sheetProtection;
}
/// <summary>
/// Each flag is independent; setting one touches no other, and nothing here turns protection on or
/// off.
/// </summary>
public bool AllowFormattingCells
{
get
{
return protection.AllowFormattingCells;
}
set
{
protection.AllowFormattingCells=value;
}
}
public bool AllowFormattingColumns
{
get
{
return protection.AllowFormattingColumns;
}
set
{
protection.AllowFormattingColumns=value;
}
}
public bool AllowFormattingRows
{
get
{
return protection.AllowFormattingRows;
}
set
{
protection.AllowFormattingRows=value;
}
}
public bool AllowInsertingColumns
{
get
{
return protection.AllowInsertingColumns;
}
set
{
protection.AllowInsertingColumns=value;
}
}
public bool AllowInsertingRows
{
get
{
return protection.AllowInsertingRows;
}
set
{
protection.AllowInsertingRows=value;
}
}
public bool AllowInsertingHyperlinks
{
get
{
return protection.AllowInsertingHyperlinks;
}
set
{
protection.AllowInsertingHyperlinks=value;
}
}
public bool AllowDeletingColumns
{
get
{
return protection.AllowDeletingColumns;
}
set
{
protection.AllowDeletingColumns=value;
}
}
public bool AllowDeletingRows
{
get
{
return protection.AllowDeletingRows;
}
set
{
protection.AllowDeletingRows=value;
}
}
public bool AllowSorting
{
get
{
return protection.AllowSorting;
}
set
{
protection.AllowSorting=value;
}
}
public bool AllowFiltering
{
get
{
return protection.AllowFiltering;
}
set
{
protection.AllowFiltering=value;
}
}
public bool AllowUsingPivotTables
{
get
{
return protection.AllowUsingPivotTables;
}
set
{
protection.AllowUsingPivotTables=value;
}
}
}
}
