/*
 * Inserts a canvas item at a given index in an item list.
 */
namespace GrapeCity.ActiveReports.Document.Section;

public interface ICanvasItemsModifier
{
	void InsertCanvasItem(int index, CanvasItem item);
}
