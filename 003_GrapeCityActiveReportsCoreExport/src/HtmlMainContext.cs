// Written for the build: the main context of the page HTML export (declared in no version of the tree), the members
// of HtmlRenderingContext that the renderers reach through RenderContext.MainContext.
using System;
using GrapeCity.ActiveReports.Core.Export.Html.Page.Elements;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.ToC;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Export.Html.Page
{
    /// <summary>
    /// What the whole export shares: settings, styles, images, links, renderers and the output streams.
    /// </summary>
    internal interface HtmlMainContext
    {
        HtmlSettings HtmlSettings { get; }

        Length.Unit Units { get; }

        bool IsMailMessageMode { get; }

        IStyleManager StyleManager { get; }

        IImageManager ImageManager { get; }

        ILinkProvider LinkProvider { get; }

        ITextMetricsProvider MetricsProvider { get; }

        IDeferredContents DeferredContents { get; }

        IBookmarkService BookmarkService { get; }

        IMetadataDictionary BookmarkDictionary { get; set; }

        bool ContainsDocumentMap { get; set; }

        TocRenderer DocumentMapRenderer { get; }

        AreaRendererBase EmailPageRenderer { get; }

        Uri StyleUri { get; }

        HtmlWriter StyleWriter { get; }

        Func<string, string, HtmlStream> GetImageStream { get; }

        void CloseStyleWriter();

        string GetImageName(string name, RenderContext pageContext);

        AreaRendererBase GetRenderer(ILayoutArea area);

        string GetTocBookmark(ILayoutArea area);

        string[] GetDocumentMapName(ILayoutArea layoutArea);

        void AddDocumentMapArea(ILayoutArea layoutArea, string metadataDictionaryEntryName);
    }
}
