/*
 * Exposes an element's child nodes as layout boxes, built once on the first read of Children and
 * cached after that.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class DomChildrenBox : LayoutBox2
	{
		private IList<LayoutBox2> children;

		internal DomChildrenBox(ElementNode element, ILayoutBox container, RenderContext context)
			: base(ContentNode.Create(element), container, BoxType.Inline, context)
		{
		}

		public override IList<LayoutBox2> Children
		{
			get
			{
				// An element with no children still gets an empty list, and the list is cached so
				// later reads skip the check.
				if (children == null)
				{
					children = new List<LayoutBox2>();
					if (base.Content.Element.FirstChild != null)
					{
						// Children are enumerated with this box's own container as their
						// container, not with this box.
						BoxEnumerator enumerator = BoxEnumerator.Create(base.Content.Element.FirstChild, base.Container, false, Context);
						while (enumerator.MoveNext())
						{
							children.Add(enumerator.Current);
						}
					}
				}
				return children;
			}
		}
	}
}
