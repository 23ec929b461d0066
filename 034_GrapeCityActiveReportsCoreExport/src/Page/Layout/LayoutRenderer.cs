/*
 * Turns a layout container's children into a lazily produced stream of Word elements stacked
 * vertically. RenderItems tracks the bottom of the previous child in twips and fills any vertical
 * gap with empty paragraphs. HaveSameBorders and BordersEqual decide when a small extra paragraph
 * must separate two neighbouring bordered paragraphs.
 */
using System;
using System.Collections.Generic;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;

namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
  internal static class LayoutRenderer
  {
    public static IEnumerable<OpenXmlElement> Render(ILayoutElement layoutItem, PageRenderContext context)
    {
      LayoutContainer item = (LayoutContainer)layoutItem;
      return RenderItems(context, item.Items);
    }

    private static bool HaveSameBorders(OpenXmlElement first, OpenXmlElement second)
    {
      Paragraph firstParagraph = first as Paragraph;
      // Only two paragraphs that both have paragraph properties can match; a null first element,
      // as before the first child, returns false.
      if (firstParagraph == null || firstParagraph.ParagraphProperties == null)
        return false;
      Paragraph secondParagraph = second as Paragraph;
      if (secondParagraph == null || secondParagraph.ParagraphProperties == null)
        return false;
      ParagraphBorders firstBorders = firstParagraph.ParagraphProperties.ParagraphBorders;
      ParagraphBorders secondBorders = secondParagraph.ParagraphProperties.ParagraphBorders;
      return firstBorders != null
        && secondBorders != null
        && BordersEqual(firstBorders.GetFirstChild<TopBorder>(), secondBorders.GetFirstChild<TopBorder>())
        && BordersEqual(firstBorders.GetFirstChild<BottomBorder>(), secondBorders.GetFirstChild<BottomBorder>())
        && BordersEqual(firstBorders.GetFirstChild<LeftBorder>(), secondBorders.GetFirstChild<LeftBorder>())
        && BordersEqual(firstBorders.GetFirstChild<RightBorder>(), secondBorders.GetFirstChild<RightBorder>());
    }

    private static bool BordersEqual(BorderType first, BorderType second)
    {
      // Two missing sides count as equal; one missing side means the borders differ.
      if (first == null && second == null)
        return true;
      if (first == null || second == null)
        return false;
      return first.Size.Value == second.Size.Value
        && first.Space.Value == second.Space.Value
        && first.Color.Value == second.Color.Value
        && first.Val.Value == second.Val.Value;
    }

    private static IEnumerable<OpenXmlElement> RenderItems(PageRenderContext context, IEnumerable<ILayoutElement> items)
    {
      int bottom = 0;
      OpenXmlElement previous = null;
      foreach (ILayoutElement current in items)
      {
        // Example: the previous child ended at 1440 twips and this one starts at 2000, so 560
        // twips of empty paragraphs are emitted; touching or overlapping children produce no gap.
        int gap = (int)(current.Top.ToTwips() - bottom);
        if (gap > 0)
        {
          foreach (Paragraph item in ParagraphFactory.EmptyParagraphs(gap))
          {
            yield return item;
          }
        }
        bool isFirst = true;
        foreach (OpenXmlElement oxe in ItemRenderer.Render(current, context))
        {
          // Cancellation is checked per element as the caller consumes the sequence, not when
          // Render is called.
          if (context.Cancel.IsCancellationRequested)
          {
            throw new OperationCanceledException();
          }
          if (isFirst)
          {
            isFirst = false;
            // Only a child's first element is compared with the last element emitted for the
            // previous child, so adjacent paragraphs with identical borders get a spacer between
            // them instead of touching.
            if (LayoutRenderer.HaveSameBorders(previous, oxe))
              yield return ParagraphFactory.EmptyParagraph("1");
          }
          previous = oxe;
          yield return oxe;
        }
        bottom = (int)LayoutGeometry.Bottom(current).ToTwips();
      }
    }
  }
}
