/*
 * Renders a checkbox report item as a Word paragraph. It reuses the text renderer's output for the
 * label and adds a separate run holding a checked or unchecked box symbol. That run gets its own
 * fixed properties from CreateCheckRunProperties, so label formatting does not reach it, and the
 * check alignment decides which side of the label it goes on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DocumentFormat.OpenXml;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
  internal static class CheckBoxRenderer
  {
    public static List<OpenXmlElement> Render(ILayoutElement item, PageRenderContext context)
    {
      // The cast to CheckBoxLayout throws if the element is another layout type; the
      // ArgumentException covers a layout whose report item is not a checkbox.
      ICheckBox checkBox = ((CheckBoxLayout)item).ReportItem as ICheckBox;
      if (checkBox == null)
        throw new ArgumentException("ReportItem is not an ICheckBox");

      // First throws if no rendered element has a Run child; the label run found here is the
      // anchor for the symbol run.
      OpenXmlElement oxe = TextRenderer.Render(item, context).First(i => i.GetFirstChild<DocumentFormat.OpenXml.Wordprocessing.Run>() != null);

      var run = new DocumentFormat.OpenXml.Wordprocessing.Run {
        RunProperties = CreateCheckRunProperties(checkBox.Style)
      };
      run.Append(new DocumentFormat.OpenXml.Wordprocessing.Text(checkBox.Checked ? "☑" : "☐"));

      // Only the three right alignments put the symbol after the label's first run, and every
      // other alignment puts it before. If the label has several runs, the symbol lands right
      // after the first one, not after the whole label.
      if (checkBox.CheckAlignment == CheckAlignment.TopRight ||
            checkBox.CheckAlignment == CheckAlignment.MiddleRight ||
            checkBox.CheckAlignment == CheckAlignment.BottomRight)
      {
        oxe.GetFirstChild<DocumentFormat.OpenXml.Wordprocessing.Run>().InsertAfterSelf(run);
      }
      else
      {
        oxe.GetFirstChild<DocumentFormat.OpenXml.Wordprocessing.Run>().InsertBeforeSelf(run);
      }

      WordFormatting.nc(oxe, context);
      return new List<OpenXmlElement> { oxe };
    }

    private static DocumentFormat.OpenXml.Wordprocessing.RunProperties CreateCheckRunProperties(IStyle style)
    {
      string fontFamily = style.FontFamily;
      // An empty or missing style font falls back to a fixed font name for the symbol.
      if (string.IsNullOrEmpty(fontFamily))
      {
        fontFamily = "MS UI Gothic";
      }
      // Size is fixed at 20 half-points, which is 10 pt, and italic, bold and strike are forced
      // off, so the symbol ignores the style's size and weight.
      DocumentFormat.OpenXml.Wordprocessing.RunProperties properties = new DocumentFormat.OpenXml.Wordprocessing.RunProperties {
        RunFonts = new DocumentFormat.OpenXml.Wordprocessing.RunFonts {
          Ascii = fontFamily,
          HighAnsi = fontFamily,
          ComplexScript = fontFamily,
          EastAsia = fontFamily,
          Hint = DocumentFormat.OpenXml.Wordprocessing.FontTypeHintValues.Default
        },
        Color = new DocumentFormat.OpenXml.Wordprocessing.Color {
          Val = ColorFormatter.HexColor(style.Color)
        },
        FontSize = new DocumentFormat.OpenXml.Wordprocessing.FontSize {
          Val = 20.ToString(NumberFormatInfo.InvariantInfo)
        },
        Italic = new DocumentFormat.OpenXml.Wordprocessing.Italic {
          Val = false
        },
        Bold = new DocumentFormat.OpenXml.Wordprocessing.Bold {
          Val = false
        },
        Underline = WordFormatting.nb(style.TextDecoration),
        Strike = new DocumentFormat.OpenXml.Wordprocessing.Strike() {
          Val = false
        },
        Spacing = new DocumentFormat.OpenXml.Wordprocessing.Spacing {
          Val = 0
        }
      };
      return properties;
    }
  }
}
