/*
 * Lays out a hyperlink element. The constructor records its href and starts the link in the Normal
 * state, and PrepareToLayout maps that state to a CSS pseudo-selector before layout. The chosen
 * selector is set on the link box itself and ORed into every descendant box, so link, hover and
 * similar pseudo-class styles can match the link's content.
 */
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class LinkBox : HtmlBox
    {
        public LinkBox(StyledElement a, ILayoutBox b, BoxType c, RenderContext d)
            : base(a, b, c, d)
        {
            // A missing href attribute is stored as an empty string instead of being left null.
            if (a.HasAttribute("href"))
            {
                href = a.GetAttribute("href");
            }
            else
            {
                href = string.Empty;
            }
            linkState = LinkState.Normal;
        }

        public override void PrepareToLayout()
        {
            UpdateLinkState();
            // Normal and any unlisted state both map to the Link selector.
            switch (linkState)
            {
                case LinkState.Normal:
                    PseudoContext = PseudoSelectors.Link;
                    break;
                case LinkState.Active:
                    PseudoContext = PseudoSelectors.Active;
                    break;
                case LinkState.Visited:
                    PseudoContext = PseudoSelectors.Visited;
                    break;
                case LinkState.Hover:
                    PseudoContext = PseudoSelectors.Hover;
                    break;
                case LinkState.Focus:
                    PseudoContext = PseudoSelectors.Focus;
                    break;
                default:
                    PseudoContext = PseudoSelectors.Link;
                    break;
            }
            ApplyPseudoContext(Children, PseudoContext);
        }

        /// <summary>
        /// Walks the subtree depth-first; the bitwise OR keeps flags a child already carries, and
        /// recursion only enters children that are ILayoutBox and report HasChildren.
        /// </summary>
        private static void ApplyPseudoContext(IList<LayoutBox2> a, PseudoSelectors b)
        {
            for (int i = 0; i < a.Count; i++)
            {
                LayoutBox2 c = a[i];
                c.PseudoContext |= b;
                if (c is ILayoutBox && c.HasChildren)
                {
                    ApplyPseudoContext(((ILayoutBox)c).Children, b);
                }
            }
        }

        private void UpdateLinkState()
        {
        }

        internal string Href
        {
            get
            {
                return href;
            }
        }
        private string href;
        private LinkState linkState;
    }
}
