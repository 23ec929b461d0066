/*
 * Keeps the bodies of a page's header, body and footer segments, with null for a missing segment.
 * If there is no footer but the body's item is a nested PageSections that has one, the nested body
 * and footer replace the outer ones, and the outer header stays.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class PageSections
	{
		public readonly ISpanCell<ElementGrid<ILayoutItem>> Header;

		public readonly ISpanCell<ElementGrid<ILayoutItem>> Body;

		public readonly ISpanCell<ElementGrid<ILayoutItem>> Footer;

		public PageSections(ILayoutSegment<ISpanCell<ElementGrid<ILayoutItem>>> header, ILayoutSegment<ISpanCell<ElementGrid<ILayoutItem>>> body, ILayoutSegment<ISpanCell<ElementGrid<ILayoutItem>>> footer)
		{
			Header = ((header != null) ? header.Body : null);
			Body = ((body != null) ? body.Body : null);
			Footer = ((footer != null) ? footer.Body : null);
			if (Footer == null && Body != null)
			{
				PageSections nested = Body.Item as PageSections;
				if (nested != null && nested.Footer != null)
				{
					Body = nested.Body;
					Footer = nested.Footer;
				}
			}
		}
	}
}
