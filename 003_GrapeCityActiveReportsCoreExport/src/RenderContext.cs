// Written for the build: the render context of the page HTML export (declared in no version of the tree), with the
// members that the page (HtmlPage) and the deferred context (DeferredRenderContext) give their renderers.
using System;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page
{
    /// <summary>
    /// The page an area is rendered into: the export's main context, the body writer and the page's number.
    /// </summary>
    internal interface RenderContext
    {
        HtmlMainContext MainContext { get; }

        HtmlWriter BodyWriter { get; }

        int PageNumber { get; }

        bool IsPageLast { get; }

        bool IsSnapshotLimitedInteractivity { get; }

        string GetRelativeUri(Uri toUri);
    }
}
