/*
 * Adds an image watermark to a Word header. The image is written into the header part, and the
 * returned relationship id feeds a VML shape sized to the page. The resulting paragraph goes first
 * in the header, or is appended when the header is empty.
 */
using System.IO;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Vml;
using DocumentFormat.OpenXml.Wordprocessing;

namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
  internal static class PageWatermark
  {
    private const string WatermarkShapeId = "WordPictureWatermark1";
    private const int WatermarkZIndex = -251659264;
    private const string WatermarkShapeType = "#_x0000_t75";
    private const string WatermarkSpidType = "_x0000_s1025";

    public static void AppendWatermark(HeaderPart headerPart, Stream imageStream, PageSetup pageSize)
    {
      Paragraph p = CreateWatermarkParagraph(ImagePartWriter.ml(headerPart, imageStream), pageSize);
      // Inserting before the first child keeps the watermark ahead of any existing header content.
      OpenXmlElement oxe = headerPart.Header.FirstChild;
      if (oxe != null)
      {
        headerPart.Header.InsertBefore(p, oxe);
        return;
      }

      headerPart.Header.AppendChild(p);
    }

    private static Paragraph CreateWatermarkParagraph(string relationshipId, PageSetup pageSetup)
    {
      // The shape is centred horizontally and vertically relative to the margin, with its width
      // and height taken from the page setup.
      var shape = new Shape
      {
        Id = WatermarkShapeId,
        Type = WatermarkShapeType,
        Style = "position:absolute;left:0;text-align:left;" +
          "margin-left:0;margin-top:0;" +
          $"width:{pageSetup.Width.ToPointsString()};" +
          $"height:{pageSetup.Height.ToPointsString()};" +
          $"z-index:{WatermarkZIndex};" +
          "mso-position-horizontal:center;" +
          "mso-position-horizontal-relative:margin;" +
          "mso-position-vertical:center;" +
          "mso-position-vertical-relative:margin",
        AllowOverlap = TrueFalseValue.FromBoolean(true)
      };
      shape.SetAttribute(new OpenXmlAttribute(
        "o",
        "spid",
        "urn:schemas-microsoft-com:office:office",
        WatermarkSpidType));
      shape.SetAttribute(new OpenXmlAttribute(
        "o",
        "allowincell",
        "urn:schemas-microsoft-com:office:office",
        "f"));
      shape.AppendChild(new ImageData {
        RelationshipId = relationshipId,
        Title = string.Empty
      });
      // The paragraph mark gets a clone of NoProof because an Open XML element can have only one
      // parent; the original goes to the run.
      var noProof = new NoProof();
      return new Paragraph(
        new ParagraphProperties(
          new ParagraphMarkRunProperties((NoProof)noProof.CloneNode(true))),
        new Run(
          new RunProperties(noProof),
          new Picture(shape)));
    }
  }
}
