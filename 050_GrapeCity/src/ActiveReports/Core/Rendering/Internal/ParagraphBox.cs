/*
 * Inherits all FlowBox layout, drawing and page-break handling unchanged, adding no members.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class ParagraphBox : FlowBox
	{
		public ParagraphBox(ElementNode element, ILayoutBox container, RenderContext context)
			: base(element, container, context)
		{
		}
	}
}
