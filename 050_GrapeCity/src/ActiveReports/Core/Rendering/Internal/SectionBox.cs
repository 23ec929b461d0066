/*
 * Inherits all FlowBox layout, drawing and page-break handling unchanged, adding no members.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class SectionBox : FlowBox
	{
		public SectionBox(ElementNode element, ILayoutBox container, RenderContext context)
			: base(element, container, context)
		{
		}
	}
}
