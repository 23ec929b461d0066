/*
 * Hit-tests a point on a page, then hands the resulting HitTestInfoBase to ProcessOnClick or
 * GetTooltipText, so a hit test comes before either call.
 */
namespace GrapeCity.Viewer.Common.Model.Interactivity
{
	public interface IInteractiveDocument
	{
		HitTestInfoBase HitTest(int pageIndex, float x, float y);
		ChangeResult ProcessOnClick(HitTestInfoBase hitTest, IErrorHandler errorHandler);
		string GetTooltipText(HitTestInfoBase hitTest);
	}
}
