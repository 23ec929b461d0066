// Written for the build: the link provider of the page HTML export (declared in no version of the tree; 029's viewer
// implements it), with the members the export calls. DefaultLinkProvider is the one the export uses by default.
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page
{
    /// <summary>
    /// Gives the addresses of the links and link targets the HTML pages hold.
    /// </summary>
    public interface ILinkProvider
    {
        string BookmarkLink(string id, int pageNumber);

        string BookmarkLinkTarget(string targetName);

        string DocumentMapTarget(string targetName);

        string DocumentMapLink(IMetadataDictionaryEntry entry);

        string Hyperlink(string link);

        string DrillthroughLink(string reportName, DrillthroughParameter[] parameters);
    }

    /// <summary>
    /// Links within the exported document: a bookmark is an anchor of the page, a hyperlink is kept as it is; a
    /// drill-through needs a viewer and gives no link.
    /// </summary>
    internal sealed class DefaultLinkProvider : ILinkProvider
    {
        public string BookmarkLink(string id, int pageNumber) => "#" + BookmarkLinkTarget(id);

        public string BookmarkLinkTarget(string targetName) => targetName;

        public string DocumentMapTarget(string targetName) => targetName;

        public string DocumentMapLink(IMetadataDictionaryEntry entry) => "#" + DocumentMapTarget(entry.Name);

        public string Hyperlink(string link) => link;

        public string DrillthroughLink(string reportName, DrillthroughParameter[] parameters) => string.Empty;
    }
}
