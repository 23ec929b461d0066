/*
 * Turns the report's document map into a nested table-of-contents metadata dictionary and appends
 * it to the report metadata. Build gets the map from the report's services, and BuildTOC and
 * BuildEntry then recurse over its nodes. Each node is tied to the layout area found for its
 * bookmark in the ".Bookmarks" metadata dictionary. A node whose bookmark is missing or unresolved
 * is dropped along with its whole subtree, so the bookmarks must already be in the metadata before
 * Build runs.
 */
using System.Linq;
using R = GrapeCity.ActiveReports.Rendering.Components;
using N = GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using I = GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using E = GrapeCity.ActiveReports.Extensibility.Layout;
using DocumentMapNode = GrapeCity.ActiveReports.Rendering.DocumentMapNode;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    static class DocumentMapMetadata
    {
        public static void Build(I.IReport report, I.IMetadataDictionary metadata)
        {
            if (report == null) return;
            if (metadata == null) return;

            var provider = report.GetService(typeof(N.IDocumentMapProvider)) as N.IDocumentMapProvider;
            if (provider == null) return;

            I.IMetadataDictionary toc = BuildTOC(metadata, provider.DocumentMap, null);
            if (toc == null) return;
            // A map in which no child resolved gives an empty dictionary, and nothing is added.
            if (toc.Any()) metadata.Add(toc);
        }

        private static I.IMetadataDictionary BuildTOC(I.IMetadataDictionary metadata, DocumentMapNode node, E.ILayoutArea layout)
        {
            // The query is lazy and runs in the foreach below, which keeps the children in their
            // original order and skips the ones that returned null.
            var entries = node.Children.
                Select(child => new { child, entry = BuildEntry(metadata, child) }).
                Where(t => t.entry != null).Select(t => t.entry);

            // A null or empty label falls back to ".TOC"; any other label is used as it is.
            string label = string.IsNullOrEmpty(node.Label?.Replace('\t', ' ')) ? ".TOC" : node.Label;

            // The root is called with a null layout, so only nested dictionaries carry a layout
            // area.
            var dict = new R.MetadataDictionary(node.Bookmark ?? ".TOC", label, layout);

            foreach (var entry in entries)
                dict.Add(entry);

            return dict;
        }

        private static I.IMetadataDictionaryEntry BuildEntry(I.IMetadataDictionary metadata, DocumentMapNode node) {
            var layout = GetBookmarkLayout(metadata, node.Bookmark);
            if (layout == null)
                return null;

            // A leaf becomes a single entry with tabs in its label replaced by spaces. A node with
            // children becomes a nested dictionary that carries this node's layout area.
            if (node.Children.Count == 0) {
                string text = node.Label == null ? string.Empty : node.Label.Replace('\t', ' ');
                return new LayoutAreaMetadataEntry(node.Bookmark ?? ".TOC", text, layout);
            }

            return BuildTOC(metadata, node, layout);
        }

        private static E.ILayoutArea GetBookmarkLayout(I.IMetadataDictionary metadata, string bookmark)
        {
            if (string.IsNullOrEmpty(bookmark))
                return null;

            var bookmarks = metadata[".Bookmarks"] as I.IMetadataDictionary;
            if (bookmarks == null)
                return null;

            var entry = bookmarks[bookmark];
            if (entry == null)
                return null;

            return entry.LayoutArea;
        }
    }
}
