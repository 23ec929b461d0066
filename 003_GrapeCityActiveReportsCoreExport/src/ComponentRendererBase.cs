// Written for the build: the text renderer of the page HTML export, the base 003's check box and contents renderers
// derive from (declared in no version of the tree; its three padding and alignment members keep the names those
// renderers override). A text item's area becomes a box at its place holding its laid-out text.
using System.Collections.Specialized;
using System.IO;
using GrapeCity.ActiveReports.Core.Export.Html.Page;
using GrapeCity.ActiveReports.Core.Export.Html.Page.Elements;
using GrapeCity.ActiveReports.Core.Export.Html.Page.Renderers;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components;

internal class ComponentRendererBase : AreaRendererBase
{
    internal override void RenderArea(RenderContext context, ILayoutArea layoutArea, RenderFlags flags)
    {
        if (layoutArea.ContentRange == null)
            return;
        BeginElement(layoutArea, context, flags, new NameValueCollection());
        RenderContent(context, layoutArea, flags);
        EndElement(context);
    }

    protected virtual void BeginElement(ILayoutArea layoutArea, RenderContext context, RenderFlags flags, NameValueCollection attributes) =>
        OpenContainer(layoutArea, context, flags, attributes);

    protected virtual void EndElement(RenderContext context) => CloseContainer(context);

    /// <summary>The item's box: a div placed in its parent, or a table cell in a mail message.</summary>
    protected virtual void OpenContainer(ILayoutArea layoutArea, RenderContext context, RenderFlags flags, NameValueCollection attributes) =>
        OpenElement(context, layoutArea, flags.AddFlags(RenderOptions.HideOverflow), context.MainContext.IsMailMessageMode ? "td" : "div", attributes);

    protected virtual void CloseContainer(RenderContext context) => context.BodyWriter.CloseElement();

    /// <summary>The anchors, the check mark of a check box, then the text aligned in the box (a link if the item has one).</summary>
    internal virtual void RenderContent(RenderContext context, ILayoutArea layoutArea, RenderFlags flags)
    {
        WriteDocumentMapLinks(context, layoutArea);
        WriteBookmark(context, layoutArea);
        WriteTocBookmarkLinks(context, layoutArea);
        if (layoutArea.ReportItem is ICheckBox)
            WriteCheckBox(context, layoutArea);
        if (!(layoutArea.ReportItem is ITextItem item))
            return;
        string text;
        using (var writer = new StringWriter(System.Globalization.CultureInfo.InvariantCulture))
        {
            GrapeCity.ActiveReports.Rendering.TextRenderer.Instance.Render(writer, layoutArea, context.MainContext.BookmarkService);
            text = writer.ToString();
        }
        var style = layoutArea.GetStyle();
        var styles = context.MainContext.StyleManager;
        var body = context.BodyWriter;
        body.Begin("div");
        body.Attribute("class", styles.GetStyleName("display:table;width:100%;height:100%;", context.PageNumber));
        body.Begin("div");
        body.Attribute("class", styles.GetStyleName("display:table-cell;white-space:pre-wrap;text-align:" + __nac604c3ff41ee254e6d5d064(style, item)
            + ";vertical-align:" + __n3750e03a0135a49769112a84(style, item) + ";", context.PageNumber));
        body.StartInline();
        LinkRenderer.RenderLink(context, _ => body.WriteText(text), layoutArea.GetAction());
        body.End();
        body.End();
    }

    /// <summary>The CSS text alignment of a style, as for the item's own text.</summary>
    protected string GetTextAlign(IStyle style, ITextItem textItem) => __nac604c3ff41ee254e6d5d064(style, textItem);

    /// <summary>A contents entry's text as markup (encoded), written as it is with the leader characters after it.</summary>
    protected static string FormatLink(string text, ILayoutArea layoutArea) => System.Net.WebUtility.HtmlEncode(text ?? string.Empty);

    /// <summary>A check box's mark; plain text items have none.</summary>
    protected virtual void WriteCheckBox(RenderContext context, ILayoutArea layoutArea)
    {
    }

    /// <summary>The text's padding in twips, from the area's style.</summary>
    protected virtual void __nbc07fdc0d074166add6118ab(ILayoutArea layoutArea, out float left, out float top, out float right, out float bottom)
    {
        var style = layoutArea.GetStyle();
        left = style?.PaddingLeft.ToTwips() ?? 0f;
        top = style?.PaddingTop.ToTwips() ?? 0f;
        right = style?.PaddingRight.ToTwips() ?? 0f;
        bottom = style?.PaddingBottom.ToTwips() ?? 0f;
    }

    /// <summary>The CSS text alignment: the style's, where General puts numbers right and the rest left.</summary>
    protected virtual string __nac604c3ff41ee254e6d5d064(IStyle style, ITextItem textItem)
    {
        var align = (style?.TextAlign ?? string.Empty).ToLowerInvariant();
        switch (align)
        {
            case "left":
            case "right":
            case "center":
            case "justify":
                return align;
            default:
                var value = textItem.Value;
                return value is System.IConvertible && !(value is string) && !(value is bool) && !(value is char) ? "right" : "left";
        }
    }

    /// <summary>The CSS vertical alignment: the style's (Top, Middle, Bottom), top by default.</summary>
    protected virtual string __n3750e03a0135a49769112a84(IStyle style, ITextItem textItem)
    {
        var align = (style?.VerticalAlign ?? string.Empty).ToLowerInvariant();
        return align == "middle" || align == "bottom" ? align : "top";
    }
}
