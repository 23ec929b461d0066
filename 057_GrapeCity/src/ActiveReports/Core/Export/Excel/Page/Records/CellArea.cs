/*
 * Presents a drawing shape's cell anchor with 1-based row and column numbers, converting to and
 * from the 0-based values stored on the shared DrawingShape. The in-cell offsets pass through
 * unchanged, and Delete asks the owning ShapeCollection to remove this wrapper.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records{
[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
class CellArea
{
internal DrawingShape area;
readonly ShapeCollection shapes;
internal CellArea(DrawingShape shape,ShapeCollection owner)
{
area=shape;
shapes=owner;
}
public int FirstRow
{
get
{
// The row is stored 0-based: a stored FirstRow of 0 reads as row 1, and setting 5 stores 4.
return area.FirstRow+1;
}
set
{
area.FirstRow=value-1;
}
}
public int LastRow
{
get
{
return area.LastRow+1;
}
set
{
area.LastRow=value-1;
}
}
public int FirstColumn
{
get
{
return area.FirstColumn+1;
}
set
{
area.FirstColumn=value-1;
}
}
public int LastColumn
{
get
{
return area.LastColumn+1;
}
set
{
area.LastColumn=value-1;
}
}
public int LeftInCell
{
get
{
return area.LeftInCell;
}
set
{
area.LeftInCell=value;
}
}
public int RightInCell
{
get
{
return area.RightInCell;
}
set
{
area.RightInCell=value;
}
}
public int TopInCell
{
get
{
return area.TopInCell;
}
set
{
area.TopInCell=value;
}
}
public int BottomInCell
{
get
{
return area.BottomInCell;
}
set
{
area.BottomInCell=value;
}
}
public void Delete()
{
shapes.Remove(this);
}
}
}
