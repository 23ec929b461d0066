using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  /// <summary>
  /// A XAML package's flow document (sections, paragraphs, runs, spans, line breaks, lists, tables, images) as HTML;
  /// the package's images go into the document's Content under ContentUriPrefix.
  /// </summary>
  internal class XamlToHtmlConverter
  {
    public bool AsFullDocument { get; set; }

    public string ContentUriPrefix { get; set; }

    private HtmlDocument _result;
    private Package _package;

    public HtmlDocument ConvertXamlToHtml(Stream xamlPackage)
    {
      _result = new HtmlDocument();
      var html = new StringBuilder();
      using (_package = Package.Open(xamlPackage, FileMode.Open, FileAccess.Read))
      {
        var part = _package.GetPart(new Uri("/Xaml/Document.xaml", UriKind.Relative));
        using (var stream = part.GetStream())
          WriteElement(XElement.Load(stream), html);
      }
      _result.Html = AsFullDocument ? "<html><body>" + html + "</body></html>" : html.ToString();
      return _result;
    }

    private void WriteElement(XElement element, StringBuilder html)
    {
      string tag;
      switch (element.Name.LocalName)
      {
        case "Section": case "FlowDocument": case "TableRowGroup": tag = "div"; break;
        case "Paragraph": tag = "p"; break;
        case "Bold": tag = "b"; break;
        case "Italic": tag = "i"; break;
        case "Underline": tag = "u"; break;
        case "List": tag = (string)element.Attribute("MarkerStyle") == "Decimal" ? "ol" : "ul"; break;
        case "ListItem": tag = "li"; break;
        case "Table": tag = "table"; break;
        case "TableRow": tag = "tr"; break;
        case "TableCell": tag = "td"; break;
        case "LineBreak": html.Append("<br/>"); return;
        case "BitmapImage": WriteImage(element, html); return;
        default: tag = element.Name.LocalName.Contains('.') ? null : "span"; break;
      }
      if (tag == null)
        return;
      html.Append('<').Append(tag);
      var style = Style(element);
      if (style.Length > 0)
        html.Append(" style=\"").Append(WebUtility.HtmlEncode(style)).Append('"');
      html.Append('>');
      foreach (var node in element.Nodes())
      {
        if (node is XText text)
          html.Append(WebUtility.HtmlEncode(text.Value));
        else if (node is XElement child)
          WriteElement(child, html);
      }
      if (element.Name.LocalName == "Image")
        foreach (var image in element.Descendants().Where(e => e.Name.LocalName == "BitmapImage"))
          WriteImage(image, html);
      html.Append("</").Append(tag).Append('>');
    }

    private void WriteImage(XElement image, StringBuilder html)
    {
      var source = (string)image.Attribute("UriSource");
      if (string.IsNullOrEmpty(source))
        return;
      var uri = PackUriHelper.ResolvePartUri(new Uri("/Xaml/Document.xaml", UriKind.Relative), new Uri(source, UriKind.Relative));
      if (!_package.PartExists(uri))
        return;
      var name = (string.IsNullOrEmpty(ContentUriPrefix) ? "" : ContentUriPrefix + "/") + Path.GetFileName(uri.OriginalString);
      using (var stream = _package.GetPart(uri).GetStream())
      using (var bytes = new MemoryStream())
      {
        stream.CopyTo(bytes);
        _result.Content[name] = bytes.ToArray();
      }
      html.Append("<img src=\"").Append(WebUtility.HtmlEncode(name)).Append("\"/>");
    }

    private static string Style(XElement element)
    {
      var css = new StringBuilder();
      foreach (var attribute in element.Attributes())
      {
        var value = attribute.Value;
        switch (attribute.Name.LocalName)
        {
          case "FontFamily": css.Append("font-family:").Append(value).Append(';'); break;
          case "FontSize": css.Append("font-size:").Append(value).Append("px;"); break;
          case "FontWeight": css.Append("font-weight:").Append(value.ToLowerInvariant()).Append(';'); break;
          case "FontStyle": css.Append("font-style:").Append(value.ToLowerInvariant()).Append(';'); break;
          case "Foreground": css.Append("color:").Append(Color(value)).Append(';'); break;
          case "Background": css.Append("background-color:").Append(Color(value)).Append(';'); break;
          case "TextAlignment": css.Append("text-align:").Append(value == "Justify" ? "justify" : value.ToLowerInvariant()).Append(';'); break;
          case "TextDecorations": css.Append("text-decoration:").Append(value.ToLowerInvariant().Replace("strikethrough", "line-through")).Append(';'); break;
        }
      }
      return css.ToString();
    }

    // WPF writes #AARRGGBB; HTML takes #RRGGBB.
    private static string Color(string value) =>
      value.Length == 9 && value[0] == '#' ? "#" + value.Substring(3) : value;
  }
}
