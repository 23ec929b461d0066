/*
 * Wraps a worksheet Range so callers address cells with 1-based row and column numbers,
 * subtracting 1 on the way in (constructor, indexer) and adding 1 on the way out (Row, Column).
 * Most members forward straight to the range. Members that return ranges, fonts, borders or other
 * parts build a fresh wrapper on each access around what the range returns. Enumeration yields a
 * CellRange3 for each item the range enumerates, rebuilt from that item's coordinates on the
 * range's worksheet. Static helpers look up named ranges through the worksheet's workbook names.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records{
[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
class CellRange3:global::System.Collections.IEnumerable
{
/// <summary>
/// The wrapped range; a null value is what IsEmpty reports, and every forwarding member
/// dereferences it.
/// </summary>
internal Range range;
internal CellRange3(Range source)
{
range=source;
}
public bool IsEmpty()
{
// True only when no range is wrapped.
return range==null;
}
/// <summary>
/// All four numbers are 1-based; row 1, column 1 becomes the 0-based cell 0,0 passed to
/// Range.GetRange.
/// </summary>
public CellRange3(Worksheet4 workSheetData,int startRowNumber,int endRowNumber,int startColumnNumber,int endColumnNumber)
{
range=Range.GetRange(workSheetData,startRowNumber-1,startColumnNumber-1,endRowNumber-1,endColumnNumber-1);
}
public void Group()
{
range.Group();
}
public void Ungroup()
{
range.Ungroup();
}
public void Merge(bool across)
{
range.Merge(across);
}
public void Merge()
{
range.Merge(false);
}
public void Unmerge()
{
range.Unmerge();
}
/// <summary>
/// Same as Address, but the reference is formed against the other wrapper's range instead of null.
/// </summary>
internal string AddressRelativeTo(bool rowAbsolute,bool columnAbsolute,global::GrapeCity.SharpCells.ReferenceStyle referenceStyle,bool external,CellRange3 relativeTo)
{
return range.Address(rowAbsolute,columnAbsolute,referenceStyle,external,relativeTo.range);
}
public string Address(bool rowAbsolute,bool columnAbsolute,global::GrapeCity.SharpCells.ReferenceStyle referenceStyle,bool external)
{
return range.Address(rowAbsolute,columnAbsolute,referenceStyle,external,null);
}
public bool AllowEdit
{
get
{
return range.AllowEdit;
}
}
internal SheetCollection Areas
{
get
{
return new SheetCollection(range.Areas);
}
}
public BorderCollection Borders
{
get
{
return new BorderCollection(range.Borders);
}
}
public CellRange3 Cells
{
get
{
return new CellRange3(range.Cells);
}
}
public int Column
{
get
{
// The range reports a 0-based column, so column A comes back as 1.
return range.Column+1;
}
}
public double ColumnWidth
{
get
{
return range.ColumnWidth;
}
set
{
range.ColumnWidth=value;
}
}
public CellRange3 Columns
{
get
{
return new CellRange3(range.Columns);
}
}
public int Count
{
get
{
return range.Count;
}
}
public CellRange3 CurrentRegion
{
get
{
return new CellRange3(range.CurrentRegion);
}
}
public CellRange3 EntireColumn
{
get
{
return new CellRange3(range.EntireColumn);
}
}
public CellRange3 EntireRow
{
get
{
return new CellRange3(range.EntireRow);
}
}
public FontFormat Font
{
get
{
return new FontFormat(range.Font);
}
}
public string Formula
{
get
{
return range.Formula;
}
set
{
range.Formula=value;
}
}
internal NullableBool FormulaHidden
{
get
{
return range.FormulaHidden;
}
set
{
range.FormulaHidden=value;
}
}
public string FormulaR1C1
{
get
{
return range.FormulaR1C1;
}
set
{
range.FormulaR1C1=value;
}
}
internal NullableBool HasFormula
{
get
{
return range.HasFormula;
}
}
public int Height
{
get
{
return range.Height;
}
}
internal NullableBool Hidden
{
get
{
return range.Hidden;
}
set
{
range.Hidden=value;
}
}
public global::GrapeCity.SharpCells.HAlign HorizontalAlignment
{
get
{
return range.HorizontalAlignment;
}
set
{
range.HorizontalAlignment=value;
}
}
internal global::GrapeCity.SharpCells.ReadingOrder ReadingOrderDirection
{
get
{
return range.ReadingOrderShared;
}
set
{
range.ReadingOrderShared=value;
}
}
internal Hyperlinks RangeReference
{
get
{
return new Hyperlinks(this);
}
}
/// <summary>
/// Shifts existing cells to the right with both extra flags off; InsertShifted lets the caller pick
/// the direction, and InsertShiftedWith also passes the copyFormat flag.
/// </summary>
public void Insert()
{
range.ShiftCellsBasic(global::GrapeCity.SharpCells.ShiftDirection.Right,false,false);
}
internal void InsertShifted(global::GrapeCity.SharpCells.ShiftDirection shift)
{
range.ShiftCellsBasic(shift,false,false);
}
internal void InsertShiftedWith(global::GrapeCity.SharpCells.ShiftDirection shift,bool copyFormat)
{
range.ShiftCellsBasic(shift,copyFormat,false);
}
/// <summary>
/// Both flags are set here; the overload below goes through ShiftCells and adds skipShift.
/// </summary>
public void InsertRangeOnly(global::GrapeCity.SharpCells.ShiftDirection shift)
{
range.ShiftCellsBasic(shift,true,true);
}
public void InsertRangeOnly(global::GrapeCity.SharpCells.ShiftDirection shift,bool skipShift)
{
range.ShiftCells(shift,true,true,skipShift);
}
public void CopyStyle(CellRange3 origin)
{
range.CopyStyle(origin.range);
}
public void RemoveStyle()
{
range.RemoveStyle();
}
public void Clear()
{
range.Clear();
}
public int IndentLevel
{
get
{
return range.IndentLevel;
}
set
{
range.IndentLevel=value;
}
}
public InteriorFormat2 Interior
{
get
{
return new InteriorFormat2(range.Interior);
}
}
public CellRange3 this[int rowIndex,int columnIndex]
{
get
{
// Both indexes are 1-based: this[1,1] asks the range for its 0,0 cell.
return new CellRange3(range[rowIndex-1,columnIndex-1]);
}
}
public CellRange3 this[string address]
{
get
{
return new CellRange3(range[address]);
}
}
public int ListHeaderRows
{
get
{
return range.ListHeaderRows;
}
}
internal NullableBool Locked
{
get
{
return range.Locked;
}
set
{
range.Locked=value;
}
}
public CellRange3 MergeArea
{
get
{
return new CellRange3(range.MergeArea);
}
}
internal NullableBool MergeCells
{
get
{
return range.MergeCells;
}
set
{
range.MergeCells=value;
}
}
internal WorkbookName SheetName
{
get
{
return new WorkbookName(range.Name);
}
}
public string NumberFormat
{
get
{
return range.NumberFormat;
}
set
{
range.NumberFormat=value;
}
}
public IntegerWrapper Orientation
{
get
{
return range.TextOrientationValue;
}
set
{
range.TextOrientationValue=value;
}
}
public int OutlineLevel
{
get
{
return range.OutlineLevel;
}
set
{
range.OutlineLevel=value;
}
}
internal global::GrapeCity.SharpCells.PageBreak PageBreakSetting
{
get
{
return range.PageBreak;
}
set
{
range.PageBreak=value;
}
}
internal global::GrapeCity.SharpCells.ReadingOrder TextReadingOrder
{
get
{
return range.ReadingOrderUniform;
}
set
{
range.ReadingOrderUniform=value;
}
}
/// <summary>
/// Row and column counts pass to the range without any 1-based adjustment, as do Offset's
/// distances.
/// </summary>
public CellRange3 Resize(int h,int w)
{
return new CellRange3(range.Resize(h,w));
}
public int Row
{
get
{
return range.Row+1;
}
}
public double RowHeight
{
get
{
return range.RowHeight;
}
set
{
range.RowHeight=value;
}
}
public CellRange3 Rows
{
get
{
return new CellRange3(range.Rows);
}
}
public bool ShowDetail
{
get
{
return range.ShowDetail;
}
set
{
range.ShowDetail=value;
}
}
internal NullableBool ShrinkToFit
{
get
{
return range.ShrinkToFit;
}
set
{
range.ShrinkToFit=value;
}
}
public object Style
{
get
{
return new CellStyle(range.SharedStyle);
}
set
{
// Only a string is acted on: it names an entry in the workbook's SharedStrings, and that entry's
// StyleXf becomes the range's style parent.
if(value.GetType()==typeof(string))
range.SetStyleParent(range.Worksheet.Workbook.SharedStrings[(string)value].StyleXf);
}
}
internal NullableBool Summary
{
get
{
return range.Summary;
}
}
public string Text
{
get
{
return range.Text;
}
}
internal NullableBool UseStandardHeight
{
get
{
return range.UseStandardHeight;
}
set
{
range.UseStandardHeight=value;
}
}
internal NullableBool UseStandardWidth
{
get
{
return range.UseStandardWidth;
}
set
{
range.UseStandardWidth=value;
}
}
public object Value
{
get
{
return range.Value;
}
set
{
range.Value=value;
}
}
public global::GrapeCity.SharpCells.VAlign VerticalAlignment
{
get
{
return range.VerticalAlignment;
}
set
{
range.VerticalAlignment=value;
}
}
public int Width
{
get
{
return range.Width;
}
}
public Worksheet2 Worksheet
{
get
{
return new Worksheet2(range.Worksheet);
}
}
public NullableBool WrapText
{
get
{
return range.WrapText;
}
set
{
range.WrapText=value;
}
}
global::System.Collections.IEnumerator global::System.Collections.IEnumerable.GetEnumerator()
{
return GetEnumerator();
}
public global::System.Collections.IEnumerator GetEnumerator()
{
// The range's own enumerator supplies the items; the worksheet is kept so each item can be rebuilt
// as a range.
return new CellRangeEnumerator(range.Worksheet,range.GetEnumerator());
}
internal FormatConditions CellReferences
{
get
{
// Needs the worksheet's wsImpl alongside the range's CellReferences to build the condition
// collection.
return new FormatConditions(new FormatConditionCollection(Worksheet.wsImpl,range.CellReferences));
}
}
public CellRange3 Offset(int rowOffset,int columnOffset)
{
return new CellRange3(range.Offset(rowOffset,columnOffset));
}
internal void ShiftCellsOut(global::GrapeCity.SharpCells.ShiftDirection shift)
{
range.DeleteCells(shift);
}
public static CellRange3 FindNamedRange(string sheetName,string rangeName,Worksheet2 ws)
{
// Resolves the name through a names wrapper built over the given worksheet's workbook.
return new CellRange3(Range.FindNamedRange(sheetName,rangeName,new WorkbookNames2(ws.wsImpl.Workbook)));
}
public static bool ContainsNamedRange(string rangeName,Worksheet2 ws)
{
return new WorkbookNames2(ws.wsImpl.Workbook).Contains(rangeName);
}
/// <summary>
/// Adapts the range's enumerator so each Current is a CellRange3 rather than a raw cell or block.
/// </summary>
class CellRangeEnumerator:global::System.Collections.IEnumerator
{
Worksheet4 worksheet;
global::System.Collections.IEnumerator inner;
public CellRangeEnumerator(Worksheet4 ws,global::System.Collections.IEnumerator enumerator)
{
worksheet=ws;inner=enumerator;
}
object global::System.Collections.IEnumerator.Current
{
get
{
// A single worksheet cell becomes a one-cell range at its own row and column.
if(inner.Current.GetType()==typeof(WorksheetCell))
{
WorksheetCell cell=(WorksheetCell)inner.Current;
return new CellRange3(Range.GetRange(worksheet,cell.Row,cell.Column,cell.Row,cell.Column));
}
else
{
Range block=(Range)inner.Current;
// A block spans Height rows and Width columns from its corner: Row 2, Column 3, Height 4, Width 2
// gives rows 2 to 5 and columns 3 to 4.
return new CellRange3(Range.GetRange(worksheet,block.Row,block.Column,block.Row+block.Height-1,block.Column+block.Width-1));
}
}
}
bool global::System.Collections.IEnumerator.MoveNext()
{
// Current is rebuilt on every read, so two reads at one position give two distinct wrappers.
return inner.MoveNext();
}
void global::System.Collections.IEnumerator.Reset()
{
inner.Reset();
}
}
}
}
