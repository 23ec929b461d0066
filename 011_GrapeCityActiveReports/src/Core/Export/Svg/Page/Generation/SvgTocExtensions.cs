/*
 * Builds a table-of-contents tree from a bookmark service and rewrites each descendant node's Id
 * to the target that the link provider gives for it. The nodes are changed in place and the same
 * root is returned.
 */
using GrapeCity.ActiveReports.Export.Svg.Page;
using GrapeCity.ActiveReports.Rendering.Components.ToC;

namespace GrapeCity.ActiveReports.Core.Export.Svg.Page.Generation
{
    internal static class SvgTocExtensions
    {
        internal static TocTreeNode BuildTocTree(this BookmarkService @this, ILinkProvider linkProvider)
        {
            return RenameIdToTarget(@this?.ExtractTocBookmarks(), linkProvider);
        }

        // rename all id to links's targets
        private static TocTreeNode RenameIdToTarget(TocTreeNode item, ILinkProvider linkProvider)
        {
            // A null tree or a node without kids ends the recursion; the root's own Id is never
            // rewritten.
            var dest = item?.Kids;
            if (dest == null)
            {
                return item;
            }

            if (linkProvider == null)
            {
                return item;
            }

            foreach (var t in dest)
            {
                t.Id = linkProvider.BookmarkLinkTarget(t.Id);
                RenameIdToTarget(t, linkProvider);
            }

            return item;
        }
    }
}
