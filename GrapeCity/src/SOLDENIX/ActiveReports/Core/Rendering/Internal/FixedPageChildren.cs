/*
 * Exposes a fixed page's children as one ContentNode per content entry; each ContentNode flattens
 * the report items of all its pages into one sequence, page by page, with no sorting by position.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class FixedPageChildren
	{
		internal class ContentNode : ITreeNode2, ITreeItem
		{
			private readonly IFixedPageContent content;

			public ContentNode(IFixedPageContent pageContent)
			{
				content = pageContent;
			}

			public object Item => content;

			public IEnumerable<ITreeItem> GetChildren()
			{
				return from page in content.Pages
					from reportItem in page.ReportItems
					select reportItem.ToRenderTreeItem();
			}
		}

		public static IEnumerable<ITreeItem> GatherChildren(IFixedPage fixedPage)
		{
			return fixedPage.Contents.Select((IFixedPageContent pageContent) => new ContentNode(pageContent));
		}
	}
}
