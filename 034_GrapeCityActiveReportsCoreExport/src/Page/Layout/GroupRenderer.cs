/*
 * Renders a container of shapes and lines as one VML group inside a single paragraph. Each child
 * goes through RenderItem, which handles only shapes and lines; anything else yields null and is
 * dropped. The group's style depends on whether the container sits in a layout cell, either
 * directly or through one container level.
 */
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Vml;
using DocumentFormat.OpenXml.Wordprocessing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
  internal static class GroupRenderer
  {
    private const string GroupStyleTemplate = "width:{0}pt;height:{1}pt;mso-position-vertical:absolute;mso-position-vertical-relative:line;";
    private const string InGridStyleTemplate = "position:absolute;left:{0}pt;width:{1}pt;height:{2}pt;";
    public static List<OpenXmlElement> Render(ILayoutElement item, PageRenderContext context)
    {
      ItemContainer container = (ItemContainer)item;
      // In a grid the group is positioned absolutely with a left offset, and the paragraph's line
      // height equals the container height; otherwise the group is placed relative to the line
      // with zero line spacing.
      bool inGrid = item.Parent is LayoutCell || (item.Parent is LayoutContainer && item.Parent.Parent is LayoutCell);

      var elements = container.Items.Select(i => RenderItem(i, context)).Where(i => i != null);
      // Sizes are truncated to whole points, so a 72.8 pt width becomes 72.
      Group group = new Group(elements) {
        Style = inGrid ?
          string.Format(
            InGridStyleTemplate,
            (int)container.Left.ToPoints(),
            (int)container.Width.ToPoints(),
            (int)container.Height.ToPoints())
          : string.Format(
            GroupStyleTemplate,
            (int)container.Width.ToPoints(),
            (int)container.Height.ToPoints())
      };

      Paragraph paragraph = new Paragraph(new Run(new Picture(group))) {
        ParagraphProperties = new ParagraphProperties {
          Indentation = new Indentation { Left = item.Left.ToDocxTwips() },
          SpacingBetweenLines = new SpacingBetweenLines {
            Line = inGrid ? container.Height.ToDocxTwips() : "0",
            After = "0",
            Before = "0"
          }
        }
      };

      // Bookmarks from all children are attached to the one paragraph, and empty bookmarks are
      // skipped.
      foreach (var id in container.Items.Select(i => i.ReportItem.Bookmark).Where(i => !string.IsNullOrEmpty(i)))
        BookmarkWriter.my(id, paragraph);
      WordFormatting.nc(paragraph, context);
      return new List<OpenXmlElement> { paragraph };
    }

    private static OpenXmlElement RenderItem(RenderedItem item, PageRenderContext context)
    {
      IReportItem reportItem = item.ReportItem;
      if (reportItem is IShape)
        return ShapeRenderer.Render(item, context);

      if (reportItem is ILine)
        return LineRenderer.Render(item);

      return null;
    }
  }
}
