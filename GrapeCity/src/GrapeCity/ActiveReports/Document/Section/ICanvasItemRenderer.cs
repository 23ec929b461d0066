/*
 * Renders canvas items for a page: BeginPage, then Render for each item, then EndPage.
 */
#nullable disable
namespace GrapeCity.ActiveReports.Document.Section;

public interface ICanvasItemRenderer
{
	void BeginPage(GrapeCity.ActiveReports.Core.Document.Page page);

	void Render(CanvasItem item);

	void EndPage();
}
